namespace DungeonProcGen.Generate
{
	// Room of Dungeon
	class Room : Rectangle
	{
		// Constructor
		public Room (int x, int y, int width, int height) : base(x, y, width, height) {}
	}
}
