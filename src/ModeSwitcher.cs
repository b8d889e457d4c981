/*
 * Switches between play and edit mode by toggling their UI panels, recording the mode in
 * isEditMode and giving the local player control only in play mode.
 */
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ModeSwitcher : MonoBehaviour
{
    [SerializeField] GameObject playModeUI;
    [SerializeField] GameObject editModeUI;

    public static ModeSwitcher Instance;

    public bool isEditMode = false;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The Tavern scene hides both panels and the World scene starts in play mode. Any other
        // scene leaves both as set in the scene.
        if (SceneManager.GetActiveScene().name == "Tavern")
        {
            playModeUI.SetActive(false);
            editModeUI.SetActive(false);
        }
        else if (SceneManager.GetActiveScene().name == "World")
        {
            UpdateMode(false);
        }
    }

    public void SetPlayMode()
	{
        UpdateMode(false);
    }

    public void SetEditMode()
    {
        UpdateMode(true);
    }

    void UpdateMode(bool isEdit)
    {
        playModeUI.SetActive(!isEdit);
        editModeUI.SetActive(isEdit);
        isEditMode = isEdit;

        // Before a local player exists, only the panels and the flag change.
        if (NetworkClient.localPlayer)
		{
            Player player = NetworkClient.localPlayer.gameObject.GetComponent<Player>();
            player.SetActiveControl(!isEdit);
        }
    }
}
