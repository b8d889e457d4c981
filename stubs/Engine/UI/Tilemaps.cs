// Stand-in for UnityEngine.Tilemaps (tiles, a tilemap as a dictionary of cells, its renderer) (engine not available here).
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite { get; set; }
    }

    public class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }

        internal IEnumerable<TileBase> Tiles => tiles.Values;

        // Host-facing: what the cell shows.
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var tile) ? tile : null;
    }

    public class TilemapRenderer : Renderer { }
}
