/*
 * Networked player with the Mirror library: it shows the name and avatar that are synced from the
 * server, keeps a pet that follows the player, and sets up the minimap for the local player only.
 * Init sets the name at once and then fetches the chosen avatar from PlayFab user data.
 */
using DungeonProcGen;
using Mirror;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;

public class Player : NetworkBehaviour
{
    [SerializeField] private PlayerController controller;

    [SerializeField] private SpriteChanger spriteChanger;

    [SerializeField] private TMP_Text usernameText;

    [SerializeField] private GameObject petPrefab;

    [SerializeField] private GameObject speaker;

    [SerializeField] private GameObject miniMapCameraObject;

    [SerializeField] private RenderTexture miniMapTexture;

    public Camera miniMapCamera { get; private set; }

    public SyncEditing syncEditing;

    public bool IsTalking = false;

    public Vector3 positionAtOldScene = Vector3.zero;

    /// <summary>
    /// A server-side change reaches the clients, and the hook then updates the name label.
    /// </summary>
    [SyncVar(hook = nameof(SyncAvatarName))] private string _avatarName;

    [SyncVar(hook = nameof(SyncAvatarId))] private string _avatarId;

    private GameObject _petObj;

    private void Start()
    {
        if (isClient)
        {
            // Runs on each client for every player object, so each client spawns its own pet for
            // every player.
            CreatePet();
        }

        if (isLocalPlayer && DungeonMapGenerator.Instance)
        {
            DungeonMapGenerator.Instance.StartDungeon(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (_petObj)
        {
            Destroy(_petObj);
        }
    }

    public void Init(string playfabId, string username)
    {
        if (isLocalPlayer)
        {
            // The minimap camera is a child of the player, so it moves with the player.
            miniMapCamera = Instantiate(miniMapCameraObject, transform).GetComponent<Camera>();
            miniMapCamera.targetTexture = miniMapTexture;
        }


        SetAvatarName(username);

        // Get player avatar
        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            PlayFabId = playfabId
        },
            result =>
            {
                // If the key is missing, the avatar is left unchanged and only a log line is
                // written.
                if (result.Data != null && result.Data.ContainsKey("SelectedAvatar"))
                {
                    string avatarId = result.Data["SelectedAvatar"].Value;

                    SetAvatarId(avatarId);
                }
                else
                {
                    Debug.Log("Avatar data not complete");
                }
            },
            (error) =>
            {
                Debug.Log(error);
            }
        );
    }

    void SyncAvatarName(string oldName, string newName)
    {
        usernameText.text = newName;
    }

    public string GetAvatarName()
    {
        return _avatarName;
    }

    public void SetAvatarName(string name)
    {
        _avatarName = name;
    }

    void SyncAvatarId(string oldAvatarId, string newAvatarId)
    {
        // Applies the synced id to the sprites.
        spriteChanger.SetAvatar(newAvatarId);
    }

    public void SetAvatarId(string id)
    {
        _avatarId = id;
    }

    public void SetTalkState(bool value)
    {
        IsTalking = value;
        speaker.SetActive(value);
    }

    public void SetActiveControl(bool active)
    {
        controller.isEnabled = active;

        // Disabled control darkens the sprite to 40% grey and keeps it fully opaque.
        gameObject.GetComponent<SpriteRenderer>().color = active ? Color.white : new Color(0.4f, 0.4f, 0.4f, 1f);
    }

    void CreatePet()
    {
        _petObj = Instantiate(petPrefab, transform.position, Quaternion.identity);

        // Keeps the pet alive across scene loads, so OnDestroy has to remove it.
        DontDestroyOnLoad(_petObj);

        Animal animal = _petObj.GetComponent<Animal>();
        // The pet follows the player's transform.
        animal.SetTarget(transform);
    }
}
