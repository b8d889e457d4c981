// The InteliMap demo scene: a panning camera over generators, one group that regenerates itself,
// and the two movers, with the first commit's demo scripts on generator stand-ins.
using InteliMap;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneBuilders
    {
        static void InteliMap()
        {
            // One tile set is shared by all four generators.
            TileBase[] tiles = { BlankTile("grass"), BlankTile("water"), BlankTile("sand") };
            GameObject grid = Make("Grid");
            Add<UnityEngine.Grid>(grid);

            // Each generator gets its own child with a Tilemap and an 8 by 8 area starting at
            // column x. For example, x = 0 spans columns 0 to 7 and x = 10 spans 10 to 17, leaving
            // a two-column gap between neighbours.
            InteliMapGenerator Generator(string name, GameObject parent, int x)
            {
                GameObject go = Make(name, parent);
                return Add<InteliMapGenerator>(go, ("tilemap", Add<Tilemap>(go)), ("tiles", tiles),
                    ("boundsStart", new Vector2Int(x, 0)), ("boundsSize", new Vector2Int(8, 8)));
            }

            // Only the two schematics go to the camera's controller. The two generators parented
            // under Example5 are not passed to it.
            var schematics = new[] { Generator("Schematic1", grid, 0), Generator("Schematic2", grid, 10) };
            GameObject regenerating = Make("Example5", grid);
            Add<Example5Generation>(regenerating, ("wait", 2f));
            Generator("Generated1", regenerating, 20);
            Generator("Generated2", regenerating, 30);

            GameObject ui = Make("UI");
            Add<Canvas>(ui);
            Add<Text>(Make("Help", ui), ("text", "WASD move, R regenerate, F hide UI"));

            GameObject camera = MainCamera(new Vector3(0, 0, -10), 5);
            Add<Examples168Controller>(camera, ("schematics", schematics), ("ui", ui), ("speed", 1f));

            Add<Example2Movement>(Make("Mover2"), ("xStart", -5f), ("xEnd", 5f), ("speed", 2f));
            Add<Example7Movement>(Make("Mover7"), ("start", new Vector3(-4, -2, 0)), ("end", new Vector3(4, 2, 0)), ("speed", 2f));
        }
    }
}
