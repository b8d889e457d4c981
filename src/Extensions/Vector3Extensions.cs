/*
 * Helpers that drop z to get a Vector2 or return a copy with one axis replaced. They suit
 * transform.position, whose components cannot be set one at a time through the property.
 */
using UnityEngine;

namespace Extensions
{
    public static class Vector3Extensions
    {
        public static Vector2 ToVector2XY(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        public static Vector3 SetX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }

        public static Vector3 SetY(this Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        public static Vector3 SetZ(this Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }
    }
}
