namespace DungeonProcGen.Generate
{
	// Tile layers of Dungeon, [row from top, col]
	class TileLayers
	{
		public int[,] tiles;
		public int[,] props;
		public int[,] monsters;
	}
}
