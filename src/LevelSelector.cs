/*
 * Keeps the chosen world type across scene loads. While it exists, its choice decides the scene's
 * biome instead of the scene name.
 */
using UnityEngine;

public class LevelSelector : MonoBehaviour
{
    public static LevelSelector Instance;

    [SerializeField] private WorldType currentWorldType;

    public WorldType CurrentWorldType { get => currentWorldType; }

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);
    }
}
