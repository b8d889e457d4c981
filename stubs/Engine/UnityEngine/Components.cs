// Stand-in for UnityEngine's rendering and layout eComponents: Renderer, SpriteRenderer, Camera, Canvas, CanvasGroup, Animator, Grid (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteSortPoint { Center, Pivot }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteSortPoint spriteSortPoint { get; set; }
    }

    // An orthographic camera over a screen of ScreenWidth x ScreenHeight pixels.
    public class Camera : Behaviour
    {
        public static int ScreenWidth = 1920, ScreenHeight = 1080;

        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineLoop.live)
                    if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                    {
                        if (go.tag == "MainCamera") return c;
                        // Falls back to the first active camera when none is tagged MainCamera,
                        // where Unity's Camera.main gives null.
                        first ??= c;
                    }
                return first;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The camera's rotation is ignored and it is always treated as orthographic, unlike
            // Unity.
            float k = 2 * orthographicSize / ScreenHeight;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - ScreenWidth / 2f) * k, c.y + (position.y - ScreenHeight / 2f) * k, c.z + position.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        /// <summary>
        /// Always 1 here; in Unity the scale factor follows the canvas scaler and screen.
        /// </summary>
        public float scaleFactor => 1;
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class GridLayout : Behaviour { }

    public class Grid : GridLayout
    {
        public Vector3 cellSize { get; set; } = new Vector3(1, 1, 0);
    }
}
