// Stand-in for the PathFind grid A* library (a small real A*).
using System.Collections.Generic;

namespace PathFind
{
    public class Point
    {
        public int x, y;
        public Point(int x, int y) { this.x = x; this.y = y; }
    }

    public class Grid
    {
        public readonly int width, height;
        public readonly float[,] costs;

        // costs[x, y]: 0 = blocked, > 0 = walkable, the cost of stepping onto that cell.
        public Grid(int width, int height, float[,] costs)
        {
            this.width = width;
            this.height = height;
            this.costs = costs;
        }

        public bool Walkable(int x, int y) => x >= 0 && y >= 0 && x < width && y < height && costs[x, y] > 0;
    }

    public static class Pathfinding
    {
        static readonly (int dx, int dy)[] steps = { (1, 0), (-1, 0), (0, 1), (0, -1) };

        // 4-neighbour A* with a Manhattan heuristic. The path excludes the start and includes the target;
        // empty when the target is unreachable (or equals the start).
        public static List<Point> FindPath(Grid grid, Point from, Point to)
        {
            var path = new List<Point>();
            if (!grid.Walkable(to.x, to.y)) return path;
            var start = (from.x, from.y);
            var target = (to.x, to.y);
            var cost = new Dictionary<(int, int), float> { [start] = 0 };
            var cameFrom = new Dictionary<(int, int), (int, int)>();
            var open = new PriorityQueue<(int x, int y), float>();
            open.Enqueue(start, 0);

            while (open.TryDequeue(out var cell, out _))
            {
                if (cell == target)
                {
                    for (var c = target; c != start; c = cameFrom[c]) path.Add(new Point(c.Item1, c.Item2));
                    path.Reverse();
                    return path;
                }
                foreach (var (dx, dy) in steps)
                {
                    var next = (cell.x + dx, cell.y + dy);
                    if (!grid.Walkable(next.Item1, next.Item2)) continue;
                    float g = cost[cell] + grid.costs[next.Item1, next.Item2];
                    if (cost.TryGetValue(next, out float known) && known <= g) continue;
                    cost[next] = g;
                    cameFrom[next] = cell;
                    open.Enqueue(next, g + System.Math.Abs(next.Item1 - to.x) + System.Math.Abs(next.Item2 - to.y));
                }
            }
            return path;
        }
    }
}
