/*
 * Helpers that convert a Vector2Int to a Vector2 or return a copy with one axis replaced; the
 * struct passed in is never changed, so the result must be assigned.
 */
using UnityEngine;

namespace Extensions
{
    public static class Vector2IntExtensions
    {
        public static Vector2 ToVector2(this Vector2Int vector2Int)
        {
            return new Vector2(vector2Int.x, vector2Int.y);
        }
        
        public static Vector2Int SetX(this Vector2Int vector2Int, int x)
        {
            return new Vector2Int(x, vector2Int.y);
        }
        
        public static Vector2Int SetY(this Vector2Int vector2Int, int y)
        {
            return new Vector2Int(vector2Int.x, y);
        }
    }
}
