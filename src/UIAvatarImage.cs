/*
 * Publishes a scene avatar Image through a static instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAvatarImage : MonoBehaviour
{
    public static UIAvatarImage Instance;
    public Image avatarImage;
    private void Awake()
    {
        Instance = this;
    }
}
