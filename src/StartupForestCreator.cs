/*
 * Deactivates its own GameObject as soon as Start runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using WorldBuilding;

public class StartupForestCreator : MonoBehaviour
{
    [SerializeField] private WorldBuilder wb;
    void Start()
    {
        gameObject.SetActive(false);
    }
}
