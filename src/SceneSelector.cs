/*
 * Wires three buttons to load the "Forest", "Dungeon" or "EmptyWorld" scene by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Mirror;

public class SceneSelector : MonoBehaviour
{
    [SerializeField] private Button forestButton;
    [SerializeField] private Button dungeonButton;
    [SerializeField] private Button gameButotn;

    private void Start()
    {
        forestButton.onClick.AddListener(() => { SelectNewScene("Forest"); });
        dungeonButton.onClick.AddListener(() => { SelectNewScene("Dungeon"); });
        gameButotn.onClick.AddListener(() => { SelectNewScene("EmptyWorld"); });
    }

    private void SelectNewScene(string biome)
    {
        // When a GameManager exists, its client is torn down before the scene is replaced.
        if (GameManager.Instance)
        {
            GameManager.Instance.DestroyClient();
        }
        SceneManager.LoadScene(biome);
    }
}
