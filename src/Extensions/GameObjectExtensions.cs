/*
 * GameObject helpers that fetch a component or add it if absent, and strip the suffix Unity's
 * Instantiate adds to names.
 */
using UnityEngine;

namespace Extensions
{
    public static class GameObjectExtensions
    {
        public static T AddComponentIfNotPresent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();

            if (component != null)
                return component;

            return gameObject.AddComponent<T>();
        }

        public static void RemoveCloneFromName(this GameObject gameObject)
        {
            // Every "(Clone)" is removed, so a copy of a copy named "A(Clone)(Clone)" becomes "A".
            gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
        }
    }
}
