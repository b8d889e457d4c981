/*
 * Zoom buttons for the local player's minimap camera. Each press shifts its orthographic size by a
 * fixed step, kept within set bounds.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class MinimapUI : MonoBehaviour
{
    [SerializeField] private Button increaseButton;
    [SerializeField] private Button decreaseButton;
    [SerializeField] private float minimumCameraValue;
    [SerializeField] private float maximumCameraValue;
    [SerializeField] private float incrementCameraValue;

    /// <summary>
    /// Looked up on each access. It is null until a local player exists, which makes zoom presses
    /// do nothing.
    /// </summary>
    private Camera minimapCamera { get => NetworkClient.localPlayer ? NetworkClient.localPlayer.GetComponent<Player>().miniMapCamera : null; }

    void Start()
    {
        increaseButton.onClick.AddListener(() => { UpdateMinimapCameraZoom(true); });
        decreaseButton.onClick.AddListener(() => { UpdateMinimapCameraZoom(false); });
    }

    void UpdateMinimapCameraZoom(bool increase)
    {
        if(!minimapCamera) { return; }

        // Example: size 10, step 2 and maximum 11 give 12, which is clamped to 11.
        float updatedValue = increase ? incrementCameraValue : -incrementCameraValue;
        minimapCamera.orthographicSize += updatedValue;
        minimapCamera.orthographicSize = Mathf.Clamp(minimapCamera.orthographicSize, minimumCameraValue, maximumCameraValue);
    }
}
