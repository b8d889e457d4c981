/*
 * Exposes a Text and an Image, set in the inspector; no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleFileBrowserForWebGL
{
    public class Demo : MonoBehaviour
    {
        public Text Text;
        public Image Image;
    }
}
