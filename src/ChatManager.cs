/*
 * Drives the shared player chat panel: it shows or hides the panel, pauses the local player's
 * movement while the input field has focus, sends typed lines to the server as a ChatMessage, and
 * appends received messages to the log.
 */
using UnityEngine;

using TMPro;
using Mirror;

public class ChatManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; each instance that wakes overwrites it.
    /// </summary>
    public static ChatManager Instance;

    [SerializeField] private GameObject chatPanel = null;
    [SerializeField] private TMP_Text chatText = null;
    [SerializeField] private TMP_InputField chatInput = null;
    [SerializeField] private GameObject chatButton = null;

    [HideInInspector] public bool isEnabled = false;

    private void Awake() 
    {
        Instance = this;
        chatPanel.SetActive(isEnabled);
    }

    public void OnEnableChat()
    {
        isEnabled = true;
        chatPanel.SetActive(true);
        chatButton.SetActive(false);
    }

    public void OnDisableChat()
    {
        isEnabled = false;
        chatPanel.SetActive(false);
        chatButton.SetActive(true);
    }

    public void OnSelectInput()
    {
        if (NetworkClient.localPlayer)
        {
            // Turns off the local PlayerController so keys typed into the field do not also move
            // the player.
            NetworkClient.localPlayer.gameObject.GetComponent<PlayerController>().isEnabled = false;
        }
    }

    public void OnDeselectInput()
    {
        if (NetworkClient.localPlayer)
        {
            NetworkClient.localPlayer.gameObject.GetComponent<PlayerController>().isEnabled = true;
        }
    }

    public void OnClickSubmit()
    {
        if(string.IsNullOrWhiteSpace(chatInput.text))
        {
            return;
        }

        SendMsg(chatInput.text);
    }

    public void OnSubmit(string message)
    {
        // Return must also be pressed this frame, so losing focus without Enter sends nothing.
        if(string.IsNullOrWhiteSpace(message) || !Input.GetKeyDown(KeyCode.Return))
        {
            return;
        }

        SendMsg(message);
    }

    private void SendMsg(string message)
    {
        ChatMessage chatMessage = new ChatMessage
        {
            message = message
        };

        NetworkClient.Send(chatMessage);

        // Cleared after sending so the field is empty for the next line.
        chatInput.text = string.Empty;
    }

    public void SetChatMessage(ChatMessage chatMessage)
    {
        // Each message goes on its own line, so userName "P1" with message "hi" adds "[P1]: hi".
        chatText.text += "\n[" + chatMessage.userName + "]: " + chatMessage.message;
    }
}
