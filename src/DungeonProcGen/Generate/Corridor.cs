namespace DungeonProcGen.Generate
{
	// Corridor of Dungeon
	class Corridor : Rectangle
	{
		// Constructor
		public Corridor (int x, int y, int width, int height) : base(x, y, width, height) {}

		// Get direction of corridor
		public ContainerDirection direction {
			get {
				return width > height ? ContainerDirection.horizontal : ContainerDirection.vertical;
			}
		}
	}
}
