/*
 * Rectangle cell that can hold a room or a corridor, tagged with a fresh GUID string on
 * construction.
 */
using UnityEngine;

namespace DungeonProcGen.Generate
{
	// Cell containes room or corridor
	class Container : Rectangle
	{
		public string id;
		public Room room;
		public Corridor corridor;

		// Constructor
		public Container (int x, int y, int width, int height) : base(x, y, width, height) {
			id = System.Guid.NewGuid().ToString();
		}
	}
}
