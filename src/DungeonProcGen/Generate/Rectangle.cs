namespace DungeonProcGen.Generate
{
	// Rectangle in tile cells (x = column, y = row from top)
	class Rectangle
	{
		public int x;
		public int y;
		public int width;
		public int height;

		// Constructor
		public Rectangle (int x, int y, int width, int height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		// Center cell
		public int centerX {
			get {
				return x + width / 2;
			}
		}

		public int centerY {
			get {
				return y + height / 2;
			}
		}
	}
}
