/*
 * Runs the one-on-one conversation window with computer characters. On the first talk with an NPC
 * it fills a prompt template with that NPC's traits and gives it to the NPC's ChatGPTConversation;
 * later visits only switch which NPC's messages are shown. Each typed line is shown, kept as
 * lastUserMessage and sent to the active NPC. Each reply is coloured and shown, and is also paired
 * with that line for a second ChatGPTConversation whose answer OnValidatorResponse turns into
 * follow or stop actions. All message objects sit under one content transform and are hidden, not
 * destroyed, when the NPC changes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ChatGPTWrapper;
using UnityEngine.Serialization;
using Mirror;


public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; NPC reads it when the player interacts.
    /// </summary>
    public static DialogueManager getInstance;
    [SerializeField]
    public NPCManager npcManager;
    public TMP_InputField inputField;
    public GameObject messagePrefab;
    public RectTransform content;
    public ScrollRect scrollRect;
    public TMP_Text nameDisplay;
    public TMP_Text roleDisplay;
    public GameObject panelParent;
    public Image profileImage;
    /// <summary>
    /// Only the first entry is used, as the template that InitActor fills in.
    /// </summary>
    public string[] initPrompts; //get all the inits from assets
    /// <summary>
    /// Filled into the {restriction} slot of every NPC's prompt, together with the two fields
    /// below.
    /// </summary>
    [SerializeField]
    private string restriction;
    [SerializeField]
    private string restrictionReason;
    [SerializeField]
    private string onRestrictedPrompt;
    public NPC activeNPC;
    public ChatGPTConversation commandValidator;
    /// <summary>
    /// Only the first entry is used, as the validator's initial prompt.
    /// </summary>
    public string[] validationPrompts;

    /// <summary>
    /// Set before the line is sent, so ValidateCommand can pair the NPC's reply with the line that
    /// caused it.
    /// </summary>
    public string lastUserMessage;

    void Awake()
    {
        getInstance = this;
    }

    void Start()
    {
        // respond to player pressing enter to submit
        inputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        //disable player controls when interacting with input field
        inputField.onSelect.AddListener(OnSelectInput);
        inputField.onDeselect.AddListener(OnDeselectInput);

        InitCommandValidator();
    }

    public void InitConversation(NPC npc)
    {
        // Only acts when the NPC changes; reopening the same NPC keeps its prompt and its shown
        // messages.
        if (npc != activeNPC)
        {
            activeNPC = npc;

            if (activeNPC.chatMessages == null)
            {
                activeNPC.chatMessages = new List<GameObject>();
            }

            // Hides the previous NPC's messages before this NPC's prompt is set up.
            DisableAllChatMessages();

            InitActor(npc);

            profileImage.sprite = npc.profilePicture;
        }
    }

    public void SetActiveNPC(NPC npc)
    {
        DisableAllChatMessages();
        activeNPC = npc;
        nameDisplay.text = npc.name;

        // Find the first occurrence of '.'
        int firstPeriodIndex = npc.role.IndexOf('.');

        // Extract the portion of the string up to (and excluding) the first occurrence of '.'
        string substring = npc.role.Substring(0, firstPeriodIndex);
        // The role must contain a '.', because the text before the first one becomes the title;
        // "bartender. He tells..." displays as "BARTENDER".
        roleDisplay.text = substring.ToUpper();
        profileImage.sprite = npc.profilePicture;

        foreach (GameObject message in npc.chatMessages)
        {
            // activeNPC was set to npc above, so every message of this NPC is shown again.
            message.SetActive(npc == activeNPC);
        }
    }

    public void HideMessages(NPC npc)
    {
        foreach (GameObject message in npc.chatMessages)
        {
            message.SetActive(false);
        }
    }

    private void InitCommandValidator() 
    {
        commandValidator.SetInitialPrompt(validationPrompts[0]);
    }

    private void ValidateCommand(string npcResponse) 
    {
        string playerPart = "Player: " + lastUserMessage;
        npcResponse = "NPC Reponse: " + npcResponse;
        string message = playerPart + " " + npcResponse;

        commandValidator.SendToChatGPT(message);
    }

    public void OnValidatorResponse(string response)
    {
        // NONE is checked first, then TRUE before FALSE, so a reply that holds both TRUE and FALSE
        // counts as accepted.
        if(response.Contains("NONE"))
        {
            Debug.Log("No requests");
            return;
        }

        int start = response.IndexOf('[') + 1;
        if (start == 0 || response.IndexOf(']') < start)
        {
            Debug.Log("wrong output: " + response);
            return;
        }
        // Takes the text between the first '[' and the first ']': for "[FOLLOW] TRUE", start is 1
        // and the length 7 - 1 = 6 gives "FOLLOW".
        string sub = response.Substring(start, response.IndexOf(']') - start);

        if (response.Contains("TRUE"))
        {
            HandleAction(sub, true);
        }
        else if (response.Contains("FALSE"))
        {
            HandleAction(sub, false);
        }
        else
        {
            Debug.Log("wrong output: " + response);
        }
    }

    private void HandleAction(string action, bool accept)
    {
        // Actions are matched exactly and case-sensitively; STOP ignores accept and always ends
        // following, and ATTACK is only logged.
        switch (action)
        {
            case "FOLLOW":
                activeNPC.SetFollow(accept);
                return;
            case "STOP":
                activeNPC.StopAllActions();
                return;
            case "ATTACK":
                Debug.Log(action);
                return;
            default:
                Debug.Log("Unknown action: " + action);
                return;
        }
    }

    private void InitActor(NPC npc)
    {
        string init = initPrompts[0];

        // Each placeholder is replaced wherever it occurs; a placeholder absent from the template
        // is simply skipped.
        init = init.Replace("{name}", npc.name);
        init = init.Replace("{mannerism}", npc.personality);
        init = init.Replace("{mannerism2}", npc.personality2);
        init = init.Replace("{personalView}", npc.personalView);
        init = init.Replace("{proactiveBehaviour}", npc.proactiveBehaviour);
        init = init.Replace("{role}", npc.role);
        init = init.Replace("{restriction}", restriction);
        init = init.Replace("{restrictionReason}", restrictionReason);
        init = init.Replace("{onRestrictedPrompt}", onRestrictedPrompt);
        init = init.Replace("{location}", npc.location);

        // For ["Forest", "Mine"] the slot becomes "You also know about the following locations:
        // Forest, Mine"; with no locations the slot is emptied so the raw placeholder is not left
        // in the prompt.
        if (npc.knownLocations.Length != 0)
        {
            string commaSeparated = string.Join(", ", npc.knownLocations);
            commaSeparated = "You also know about the following locations: " + commaSeparated;
            init = init.Replace("{knownLocations}", commaSeparated);
        }
        else
        {
            init = init.Replace("{knownLocations}", "");
        }

        nameDisplay.text = npc.name;

        // Find the first occurrence of '.'
        int firstPeriodIndex = npc.role.IndexOf('.');

        // Extract the portion of the string up to (and excluding) the first occurrence of '.'
        string substring = npc.role.Substring(0, firstPeriodIndex);
        roleDisplay.text = substring.ToUpper();

        // activeNPC equals npc here because InitConversation sets it first.
        activeNPC.GetComponent<ChatGPTConversation>().SetInitialPrompt(init);
    }

    private void OnInputFieldEndEdit(string input)
    {
        // onEndEdit also fires when focus is lost, so empty text is skipped, but the field is
        // cleared either way.
        if (!string.IsNullOrEmpty(input))
        {
            AddChatMessage(input, true);
            lastUserMessage = input;
            activeNPC.GetComponent<ChatGPTConversation>().SendToChatGPT(input);
        }

        inputField.text = "";
    }

    private void OnSelectInput(string s)
    {
        if (NetworkClient.localPlayer)
        {
            NetworkClient.localPlayer.gameObject.GetComponent<PlayerController>().isEnabled = false;
        }
    }

    private void OnDeselectInput(string s)
    {
        if (NetworkClient.localPlayer)
        {
            NetworkClient.localPlayer.gameObject.GetComponent<PlayerController>().isEnabled = true;
        }
    }

    public void DoStopFollow()
    {
        activeNPC.SetFollow(false);
    }

    public void DoFollow()
    {
        activeNPC.SetFollow(true);
    }

    public void OnChatGPTResponse(string response)
    {
        string npcReply = response;

        if (!string.IsNullOrEmpty(npcReply))
        {
            // The reply goes to the validator before colouring, so the validator sees the plain
            // text.
            ValidateCommand(npcReply);

            string nameColor = "#f5b031";
            string colorTag = "<color=" + nameColor + ">";
            string endColorTag = "</color>";
            string coloredNPCName = colorTag + activeNPC.name + ":" + endColorTag;

            // Colours only the "Name:" prefix: for Kenji, "Kenji: Hi" becomes
            // "<color=#f5b031>Kenji:</color> Hi".
            string coloredString = npcReply.Replace(activeNPC.name + ":", coloredNPCName);

            AddChatMessage(coloredString, false);
        }
    }

    private void DeleteAllChatMessages()
    {
        int childCount = content.childCount;
        for (int i = childCount - 1; i >= 0; i--)
        {
            GameObject childObject = content.GetChild(i).gameObject;
            Destroy(childObject);
        }
    }

    private void DisableAllChatMessages()
    {
        int childCount = content.childCount;
        // Hides every message object under content, whichever NPC it belongs to, without
        // destroying it.
        for (int i = 0; i < childCount; i++)
        {
            GameObject childObject = content.GetChild(i).gameObject;
            childObject.SetActive(false);
        }
    }

    private void AddChatMessage(string message, bool isPlayer)
    {
        // Instantiate the message prefab
        GameObject newMessage = Instantiate(messagePrefab, content);

        // Access the message components
        var messageText = newMessage.GetComponentInChildren<TextMeshProUGUI>();

        // Set the message text
        messageText.text = message;

        if (!isPlayer)
        {
            // NPC replies are typed out; the full text is already set above, so the layout is
            // sized for the whole message.
            TypeWriterEffect typeWriterEffect = newMessage.GetComponent<TypeWriterEffect>();
            typeWriterEffect.MakeMessage(message);
        }

        // The layout is rebuilt before scrolling so the new message's height counts; 0 is the
        // bottom of the scroll view.
        Canvas.ForceUpdateCanvases();
        scrollRect.content.GetComponent<VerticalLayoutGroup>().CalculateLayoutInputVertical();
        scrollRect.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();

        scrollRect.verticalNormalizedPosition = 0f;

        // Stored on activeNPC so SetActiveNPC and HideMessages can later show or hide it.
        activeNPC.chatMessages.Add(newMessage);
    }

}
