using System;
using System.Collections.Generic;
using System.Linq;

namespace DungeonProcGen.Generate
{
	// Binary space partition dungeon generator
	class DungeonGenerator
	{
		const int Width = 40;
		const int Height = 40;
		const int Iterations = 4;
		const int MinSize = 7;
		const int CorridorWidth = 2;

		// Neighbour offsets (row, col) for mask bits NW 1, N 2, NE 4, W 8, E 16, SW 32, S 64, SE 128
		static readonly int[,] offsets = { { -1, -1 }, { -1, 0 }, { -1, 1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };

		// The 47 distinct reduced masks in ascending order; autotile id = index (index 0 is id 47)
		static readonly List<int> masks = Enumerable.Range(0, 256).Select(Reduce).Distinct().OrderBy(mask => mask).ToList();

		System.Random random;

		// Generate dungeon from seed
		public Dungeon Generate (DungeonArgs args) {
			random = new System.Random(Hash(args.seed));

			Dungeon dungeon = new Dungeon();
			dungeon.seed = args.seed;
			dungeon.width = Width;
			dungeon.height = Height;
			dungeon.corridorWidth = CorridorWidth;
			dungeon.layers.tiles = new int[Height, Width];
			dungeon.layers.props = new int[Height, Width];
			dungeon.layers.monsters = new int[Height, Width];

			int[,] tiles = dungeon.layers.tiles;
			int[,] corridors = new int[Height, Width];

			Fill(tiles, new Rectangle(0, 0, Width, Height), 1);

			dungeon.tree = Split(new Container(1, 1, Width - 2, Height - 2), Iterations);

			List<Container> leafs = dungeon.tree.GetLeafs();

			foreach (Container container in leafs) {
				container.room = CreateRoom(container);
				Fill(tiles, container.room, 0);
			}

			CreateCorridors(dungeon.tree, tiles, corridors);

			foreach (Container container in leafs) {
				AddHole(tiles, corridors, container.room);
			}

			// Ladder (player spawn), then props and monsters, on free floor cells
			int ladderRoom = random.Next(leafs.Count);
			Place(dungeon, corridors, leafs[ladderRoom].room, dungeon.layers.props, 21);

			for (int i = 0; i < leafs.Count; i++) {
				Room room = leafs[i].room;
				int count = random.Next(1, 4);

				for (int j = 0; j < count; j++) {
					Place(dungeon, corridors, room, dungeon.layers.props, random.Next(1, 21));
				}

				count = i == ladderRoom ? 0 : random.Next(0, 3);

				for (int j = 0; j < count; j++) {
					Place(dungeon, corridors, room, dungeon.layers.monsters, random.Next(1, 9));
				}
			}

			return dungeon;
		}

		// Open a door between neighbour dungeons, dir from a: N 2, W 8, E 16, S 64
		public void ConnectDungeons (Dungeon a, Dungeon b, int dir) {
			bool vertical = dir == 2 || dir == 64;
			int length = vertical ? a.width : a.height;
			int aEdge = dir == 2 || dir == 8 ? 0 : length - 1;
			int bEdge = length - 1 - aEdge;

			// Same door position whichever side connects first
			random = new System.Random(Hash(string.CompareOrdinal(a.seed, b.seed) < 0 ? a.seed + "|" + b.seed : b.seed + "|" + a.seed));
			int position = random.Next(2, length - 1 - a.corridorWidth);

			OpenEdge(a, vertical, aEdge, position, -(dir + 3));
			OpenEdge(b, vertical, bEdge, position, 0);

			if (dir == 2) {
				a.isNorthConnected = true;
				b.isSouthConnected = true;
			} else if (dir == 64) {
				a.isSouthConnected = true;
				b.isNorthConnected = true;
			} else if (dir == 8) {
				a.isWestConnected = true;
				b.isEastConnected = true;
			} else {
				a.isEastConnected = true;
				b.isWestConnected = true;
			}
		}

		// Replace walls by autotile ids 1..47 from their 8 neighbours (outside counts as wall)
		public int[,] ComputeTilesMask (int[,] tiles) {
			int height = tiles.GetLength(0);
			int width = tiles.GetLength(1);
			int[,] result = new int[height, width];

			for (int row = 0; row < height; row++) {
				for (int col = 0; col < width; col++) {
					result[row, col] = tiles[row, col];

					if (tiles[row, col] <= 0) continue;

					int mask = 0;

					for (int i = 0; i < 8; i++) {
						int r = row + offsets[i, 0];
						int c = col + offsets[i, 1];

						if (r < 0 || c < 0 || r >= height || c >= width || tiles[r, c] > 0) mask |= 1 << i;
					}

					int id = masks.IndexOf(Reduce(mask));
					result[row, col] = id == 0 ? 47 : id;
				}
			}

			return result;
		}

		// Corners count only when both sides next to them are walls
		static int Reduce (int mask) {
			if ((mask & 10) != 10) mask &= ~1;
			if ((mask & 18) != 18) mask &= ~4;
			if ((mask & 72) != 72) mask &= ~32;
			if ((mask & 80) != 80) mask &= ~128;

			return mask;
		}

		// Stable FNV-1a hash (string.GetHashCode differs between processes)
		static int Hash (string text) {
			uint hash = 2166136261;

			foreach (char c in text) hash = unchecked((hash ^ c) * 16777619u);

			return unchecked((int)hash);
		}

		// Split container in two, recursively
		TreeNode<Container> Split (Container container, int iterations) {
			TreeNode<Container> node = new TreeNode<Container>(container);
			bool vertical = container.width > container.height || (container.width == container.height && random.Next(2) == 0);
			int size = vertical ? container.width : container.height;

			if (iterations == 0 || size < MinSize * 2) return node;

			int cut = random.Next(Math.Max(MinSize, size * 3 / 10), Math.Min(size - MinSize, size * 7 / 10) + 1);

			if (vertical) {
				node.left = Split(new Container(container.x, container.y, cut, container.height), iterations - 1);
				node.right = Split(new Container(container.x + cut, container.y, container.width - cut, container.height), iterations - 1);
			} else {
				node.left = Split(new Container(container.x, container.y, container.width, cut), iterations - 1);
				node.right = Split(new Container(container.x, container.y + cut, container.width, container.height - cut), iterations - 1);
			}

			return node;
		}

		// Room inside container, one wall cell away from its sides, covering its center
		Room CreateRoom (Container container) {
			(int x, int width) = Span(container.x + 1, container.x + container.width - 2, container.centerX, container.centerX + CorridorWidth - 1);
			(int y, int height) = Span(container.y + 1, container.y + container.height - 2, container.centerY, container.centerY + CorridorWidth - 1);

			return new Room(x, y, width, height);
		}

		// Random span (start, length) inside [min, max] covering [from, to]
		(int, int) Span (int min, int max, int from, int to) {
			int start = min + random.Next((from - min) / 2 + 1);
			int end = max - random.Next((max - to) / 2 + 1);

			return (start, end - start + 1);
		}

		// Join the centers of sibling containers (each center lies on floor)
		void CreateCorridors (TreeNode<Container> node, int[,] tiles, int[,] corridors) {
			if (node.left == null) return;

			Container a = node.left.leaf;
			Container b = node.right.leaf;

			node.leaf.corridor = new Corridor(Math.Min(a.centerX, b.centerX), Math.Min(a.centerY, b.centerY), Math.Abs(a.centerX - b.centerX) + CorridorWidth, Math.Abs(a.centerY - b.centerY) + CorridorWidth);
			Fill(tiles, node.leaf.corridor, 0);
			Fill(corridors, node.leaf.corridor, 1);

			CreateCorridors(node.left, tiles, corridors);
			CreateCorridors(node.right, tiles, corridors);
		}

		// Pit inside a large room, off the corridors: top row edge (-1), rest hole (-2)
		void AddHole (int[,] tiles, int[,] corridors, Room room) {
			if (room.width < 7 || room.height < 7 || random.Next(3) != 0) return;

			Rectangle hole = new Rectangle(0, 0, random.Next(2, 4), random.Next(2, 4));
			hole.x = room.x + 1 + random.Next(room.width - hole.width - 1);
			hole.y = room.y + 1 + random.Next(room.height - hole.height - 1);

			for (int row = hole.y; row < hole.y + hole.height; row++) {
				for (int col = hole.x; col < hole.x + hole.width; col++) {
					if (corridors[row, col] != 0) return;
				}
			}

			Fill(tiles, hole, -2);
			Fill(tiles, new Rectangle(hole.x, hole.y, hole.width, 1), -1);
		}

		// Put id in layer on a random free floor cell of room, off the corridors when possible
		void Place (Dungeon dungeon, int[,] corridors, Room room, int[,] layer, int id) {
			for (int i = 0; i < 20; i++) {
				int row = room.y + random.Next(room.height);
				int col = room.x + random.Next(room.width);

				if (dungeon.layers.tiles[row, col] == 0 && (corridors[row, col] == 0 || i >= 10) && dungeon.layers.props[row, col] == 0 && dungeon.layers.monsters[row, col] == 0) {
					layer[row, col] = id;
					return;
				}
			}

			if (id == 21) dungeon.layers.props[room.centerY, room.centerX] = id;
		}

		// Door (or floor) cells on the edge and a floor path from them to the nearest floor
		void OpenEdge (Dungeon dungeon, bool vertical, int edge, int position, int code) {
			int[,] tiles = dungeon.layers.tiles;
			int inward = edge == 0 ? 1 : edge - 1;
			int startRow = vertical ? inward : position;
			int startCol = vertical ? position : inward;
			int targetRow = startRow;
			int targetCol = startCol;
			int best = int.MaxValue;

			for (int row = 0; row < dungeon.height; row++) {
				for (int col = 0; col < dungeon.width; col++) {
					int distance = Math.Abs(row - startRow) + Math.Abs(col - startCol);

					if (tiles[row, col] == 0 && distance < best) {
						best = distance;
						targetRow = row;
						targetCol = col;
					}
				}
			}

			// Straight in from the edge, then along it
			int turnRow = vertical ? targetRow : startRow;
			int turnCol = vertical ? startCol : targetCol;

			Carve(dungeon, startRow, startCol, turnRow, turnCol);
			Carve(dungeon, turnRow, turnCol, targetRow, targetCol);

			for (int i = 0; i < dungeon.corridorWidth; i++) {
				if (vertical) tiles[edge, position + i] = code;
				else tiles[position + i, edge] = code;
			}
		}

		// Carve a straight corridor of corridorWidth between two cells, inside the border
		void Carve (Dungeon dungeon, int fromRow, int fromCol, int toRow, int toCol) {
			int rowStep = Math.Sign(toRow - fromRow);
			int colStep = Math.Sign(toCol - fromCol);

			for (int row = fromRow, col = fromCol; ; row += rowStep, col += colStep) {
				int top = Math.Max(1, Math.Min(row, dungeon.height - 1 - dungeon.corridorWidth));
				int left = Math.Max(1, Math.Min(col, dungeon.width - 1 - dungeon.corridorWidth));

				Fill(dungeon.layers.tiles, new Rectangle(left, top, dungeon.corridorWidth, dungeon.corridorWidth), 0);

				if (row == toRow && col == toCol) break;
			}
		}

		// Set every cell of rectangle to value
		static void Fill (int[,] layer, Rectangle rectangle, int value) {
			for (int row = rectangle.y; row < rectangle.y + rectangle.height; row++) {
				for (int col = rectangle.x; col < rectangle.x + rectangle.width; col++) {
					layer[row, col] = value;
				}
			}
		}
	}
}
