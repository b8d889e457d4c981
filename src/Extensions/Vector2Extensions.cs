/*
 * Vector2 helpers for random points inside a box, conversion to Vector3 with z set to 0, per-axis
 * approximate comparison, and rounding to integer grid coordinates.
 */
using System;
using UnityEngine;

namespace Extensions
{
    public static class Vector2Extensions
    {
        public static Vector2 Random(Vector2 minimum, Vector2 maximum)
        {
            return Random(minimum.x, maximum.x, minimum.y, maximum.y);
        }

        public static Vector3 ToVector3(this Vector2 vector2)
        {
            return new Vector3(vector2.x, vector2.y, 0);
        }

        public static bool ApproximatelyEqualTo(this Vector2 vector2, Vector2 equalToVector)
        {
            return Mathf.Approximately(vector2.x, equalToVector.x) &&
                   Mathf.Approximately(vector2.y, equalToVector.y);
        }
        
        public static Vector2 Random(float minimumX, float maximumX, float minimumY, float maximumY)
        {
            // UnityEngine.Random.Range with floats includes both ends, so each axis lies between
            // its min and max inclusive.
            var x = UnityEngine.Random.Range(minimumX, maximumX);

            var y = UnityEngine.Random.Range(minimumY, maximumY);

            return new Vector2(x, y);
        }
        
        public static Vector2Int RoundToVector2Int(this Vector2 vector2)
        {
            // Mathf.RoundToInt sends halves to the even integer, so (2.5, 3.5) becomes (2, 4).
            var x = Mathf.RoundToInt(vector2.x);
            var y = Mathf.RoundToInt(vector2.y);

            return new Vector2Int(x, y);
        }
    }
}
