/*
 * One chunk: its seed, size, container tree and tile layers, its tile origin, links to its eight
 * surrounding chunks, per-side connection flags, whether its tile mask is drawn, and the prop and
 * monster objects it owns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DungeonProcGen.Generate
{
	// Dungeon object
	class Dungeon
	{
		public string seed;
		public int width;
		public int height;
		public int corridorWidth;
		public TreeNode<Container> tree;
		public Dungeon northDungeon;
		public Dungeon northEastDungeon;
		public Dungeon northWestDungeon;
		public Dungeon westDungeon;
		public Dungeon eastDungeon;
		public Dungeon southDungeon;
		public Dungeon southEastDungeon;
		public Dungeon southWestDungeon;
		/// <summary>
		/// Top-left tile of the chunk; its rows extend downward from startY.
		/// </summary>
		public int startX = 0;
		public int startY = 0;
		public TileLayers layers = new TileLayers();
		public bool isNorthConnected = false;
		public bool isSouthConnected = false;
		public bool isWestConnected = false;
		public bool isEastConnected = false;
		public bool isComputedTileMask = false;
		public List<GameObject> propObjects = new List<GameObject>();
		public List<GameObject> monsterObjects = new List<GameObject>();
	}
}
