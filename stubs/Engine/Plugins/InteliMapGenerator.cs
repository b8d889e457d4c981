// Stand-in for the InteliMap plugin's generator (fills its bounds with random tiles; no learned model).
using UnityEngine;
using UnityEngine.Tilemaps;

namespace InteliMap
{
    public class InteliMapGenerator : MonoBehaviour
    {
        public Vector2Int boundsStart;
        public Vector2Int boundsSize;
        public Tilemap tilemap;
        public TileBase[] tiles;
        public int generations;

        public void StartGeneration()
        {
            if (tilemap && tiles != null && tiles.Length > 0) Fill(() => tiles[Random.Range(0, tiles.Length)]);
            generations++;
        }

        public void ClearBounds()
        {
            if (tilemap) Fill(() => null);
        }

        void Fill(System.Func<TileBase> tile)
        {
            for (int x = 0; x < boundsSize.x; x++)
                for (int y = 0; y < boundsSize.y; y++)
                    tilemap.SetTile(new Vector3Int(boundsStart.x + x, boundsStart.y + y, 0), tile());
        }
    }
}
