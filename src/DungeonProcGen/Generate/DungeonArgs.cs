namespace DungeonProcGen.Generate
{
	// Arguments of dungeon generation
	class DungeonArgs
	{
		public string seed = "";
	}
}
