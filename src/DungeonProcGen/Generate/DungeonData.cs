/*
 * Keeps a dungeon's seed text and tile size, along with Tile and Sprite references for ground,
 * edges, doors, props and monsters. It is stored as a ScriptableObject asset that the Create menu
 * offers under ScriptableObjects/DungeonData.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace DungeonProcGen.Generate
{
	// Dungeon settings, tiles and sprites
	[CreateAssetMenu(fileName = "DungeonData", menuName = "ScriptableObjects/DungeonData", order = 2)]
	public class DungeonData : ScriptableObject
	{
		/// <summary>
		/// New assets start with the seed text "dungeon", while DungeonArgs starts with an empty
		/// seed.
		/// </summary>
		public string seed = "dungeon";
		public float tileSize = 0.16f;

		// Tiles
		public Tile groundTile;
		public Tile edgeTile;
		public Tile holeTile;
		public Tile nDoorTile;
		public Tile sDoorTile;
		public Tile eDoorTile;
		public Tile wDoorTile;
		public Tile sTile;
		public Tile weTile;
		public Tile nneeTile;
		public Tile eTile;
		public Tile nnwwTile;
		public Tile wTile;
		public Tile nTile;
		public Tile neTile;
		public Tile nwTile;
		public Tile allTile;

		// Props
		public Sprite peak;
		public Sprite bone;
		public Sprite flag;
		public Sprite crateSilver;
		public Sprite crateWood;
		public Sprite handcuff1;
		public Sprite handcuff2;
		public Sprite lamp;
		public Sprite skull;
		public Sprite stoneLarge;
		public Sprite stoneSmall;
		public Sprite torch;
		public Sprite webLeft;
		public Sprite webRight;
		public Sprite healthLarge;
		public Sprite healthSmall;
		public Sprite keyGold;
		public Sprite keySilver;
		public Sprite manaLarge;
		public Sprite manaSmall;
		public Sprite ladder;

		// Monsters
		public Sprite bandit;
		public Sprite centaurFemale;
		public Sprite centaurMale;
		public Sprite mushroomLarge;
		public Sprite mushroomSmall;
		public Sprite skeleton;
		public Sprite troll;
		public Sprite wolf;
	}
}
