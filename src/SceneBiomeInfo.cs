/*
 * Exposes through a scene-wide Instance which biome the current level uses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneBiomeInfo : MonoBehaviour
{
    public static SceneBiomeInfo Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {

    }

    public SceneBiome Biome
    {
        get
        {
            // A LevelSelector's Forest or Dungeon world type wins; otherwise the active scene name
            // decides: "Forest" or "World" give Forest, "Dungeon" gives Dungeon, anything else
            // None.
            if (LevelSelector.Instance)
            {
                if (LevelSelector.Instance.CurrentWorldType == WorldType.Forest)
                    return SceneBiome.Forest;
                else if (LevelSelector.Instance.CurrentWorldType == WorldType.Dungeon)
                    return SceneBiome.Dungeon;
            }

            if (SceneManager.GetActiveScene().name == "Forest" || SceneManager.GetActiveScene().name == "World") return SceneBiome.Forest;
            else if (SceneManager.GetActiveScene().name == "Dungeon") return SceneBiome.Dungeon;
            else return SceneBiome.None;
        }
    }
}
