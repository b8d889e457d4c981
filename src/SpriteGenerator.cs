/*
 * Manages the player's avatars. On start it lists the avatars stored for the logged-in PlayFab
 * player and adds a button for each, loading each avatar's data in its own request. GenerateAvatar
 * fetches an image for a typed prompt, stores it as base64 through AvatarAPIHandler, adds its
 * button and selects it. Selecting writes the avatar id to PlayFab user data, and Play loads the
 * Tavern scene only after a selection has been saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Networking;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class SpriteGenerator : MonoBehaviour
{
    [SerializeField] TMP_InputField promptField;
    [SerializeField] GameObject content;
    [SerializeField] GameObject buttonPrefab;
    [SerializeField] GameObject avatarPreview;
    [SerializeField] Texture2D defaultAvatar;
    [SerializeField] GameObject loadingUI;
    [SerializeField] GameObject generateButton;
    [SerializeField] GameObject errorToast;

    /// <summary>
    /// Taken from the same GameObject in Start and used by every avatar request.
    /// </summary>
    private AvatarAPIHandler avatarAPIHandler;
    public List<AvatarData> avatars = new List<AvatarData>();
    private string playfabId;
    public bool selected = false;

    public void Start()
    {
        avatarAPIHandler = GetComponent<AvatarAPIHandler>();
        playfabId = PlayFab.PlayFabSettings.staticPlayer.PlayFabId;
        LoadAvatarsOfOwner(playfabId);
    }

    private void LoadAvatarsOfOwner(string ownerId)
    {
        // Each id gets its own data request, so buttons appear in the order responses arrive
        // rather than in list order.
        StartCoroutine(avatarAPIHandler.GetAvatarIdsOf(ownerId, (List<AvatarId> avatarIds) =>
        {
            if (avatarIds != null)
            {
                foreach (AvatarId id in avatarIds)
                {
                    LoadAvatarData(id.Id);
                }
            }
            else
            {
                Debug.Log("Failed to get avatar ids");
            }
        }));
    }

    private void LoadAvatarData(string avatarId)
    {
        StartCoroutine(avatarAPIHandler.GetAvatarData(avatarId, (AvatarData response) =>
        {
            if (response != null)
            {
                // Avatars loaded here get a button only; the avatars list is filled by
                // SaveAvatarToFileServer.
                AvatarData avatarData = new AvatarData(response.Id, response.Data);
                createButton(avatarData);
            }
            else
            {
                Debug.Log("Error retrieving avatar data");
            }

        }));
    }

    public void Play () {
        // selected turns true only in the PlayFab success callback, so a click before that reply
        // arrives still shows the error.
        if(selected) {
            SceneManager.LoadScene("Tavern");
        } 
        else 
        {
            DisplayErrorToast("Please create or select an avatar");
        }
    }

    public void SelectSprite () {
        // Reads the id from the UI object the event system has selected, which is the avatar
        // button just clicked. Only the id is sent, so the data is left empty.
        AvatarButton avatarButton = EventSystem.current.currentSelectedGameObject.GetComponentInChildren<AvatarButton>();
        setSelectedAvatar(new AvatarData(avatarButton.id, ""));
    }

    public void GenerateAvatar () {
        string prompt = promptField.text;
        // Empty prompts are ignored; others are escaped before going into the query string.
        if (string.IsNullOrEmpty(prompt)) return;

        var url = "https://sprites.example/?s=" + Uri.EscapeDataString(prompt);
        OnLoadingStarted();
        StartCoroutine(GetImage(url, prompt));
    }

    private void createButton (AvatarData avatar) {
        GameObject newButton = Instantiate(buttonPrefab);
        AvatarButton button = newButton.GetComponentInChildren<AvatarButton>();
        button.data = avatar.Data;
        button.id = avatar.Id;
        // Passing false keeps the prefab's local layout instead of its world position under the
        // content container.
        newButton.transform.SetParent(content.transform, false);
        newButton.transform.Find("AvatarDisplay").GetComponent<Image>().sprite = GetAvatarProfilePicture(avatar.Data);
    }

    public Sprite GetAvatarProfilePicture(string base64String)
    {
        // The image is treated as a sheet of 3 columns and 4 rows, and the top-left cell is
        // returned. Example: a 96x128 image gives a 32x32 cell whose rect starts at y = 96, since
        // texture rows count from the bottom.
        byte[] imageData = Convert.FromBase64String(base64String);
        // LoadImage resizes the 1x1 placeholder to the decoded image's size.
        Texture2D tex = new Texture2D(1, 1);
        tex.LoadImage(imageData);

        int spriteWidth = tex.width / 3;
        int spriteHeight = tex.height / 4;

        Rect croppedRect = new Rect(0, tex.height - spriteHeight, spriteWidth, spriteHeight);
        Sprite croppedSprite = Sprite.Create(tex, croppedRect, Vector2.one * 0.5f);
        return croppedSprite;
    }

    private void setSelectedAvatar(AvatarData selectedAvatar) {
        var request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string> {
                { "SelectedAvatar", selectedAvatar.Id }
            }
        };
        PlayFabClientAPI.UpdateUserData(request, result => {
            OnSelected();
        },
        error => {
            Debug.Log(error);
            DisplayErrorToast("Unexpected selection error");
        });
    }


    void OnLoadingStarted() {
        loadingUI.SetActive(true);
        generateButton.SetActive(false);
        avatarPreview.SetActive(false);
    }

    void OnLoadingFinished() {
        loadingUI.SetActive(false);
        generateButton.SetActive(true);
        avatarPreview.SetActive(true);
    }

    /// <summary>
    /// On error the preview stays hidden while the generate button returns.
    /// </summary>
    void OnLoadingError(string error) {
        DisplayErrorToast(error);
        loadingUI.SetActive(false);
        generateButton.SetActive(true);
        avatarPreview.SetActive(false);
    }

    void OnSelected() {
        selected = true;
    }

    void DisplayErrorToast(string error) {
        ToastMessage toastMessage = errorToast.GetComponent<ToastMessage>();
        toastMessage.ShowToast(error);
    }

    private void SaveAvatarToFileServer(string ownerId, string avatarData, string prompt) {
        StartCoroutine(avatarAPIHandler.SaveAvatar(ownerId, avatarData, (AvatarId response) => {
            if (response != null)
            {
                Debug.Log("Avatar saved with ID: " + response.Id);
                // Success adds the button, records and selects the new avatar, and shows its
                // cropped first cell as the preview.
                AvatarData newAvatar = new AvatarData(response.Id, avatarData);
                createButton(newAvatar);
                avatars.Add(newAvatar);
                setSelectedAvatar(newAvatar);
                avatarPreview.SetActive(true);
                avatarPreview.GetComponent<Image>().sprite = GetAvatarProfilePicture(avatarData);
                OnLoadingFinished();
            }
            else
            {
                OnLoadingError("Unexpected error, please try again later");
            }
        }));
    } 

    public IEnumerator GetImage(string url, string prompt)
    {
        Debug.Log("url: " + url); 

        var web = UnityWebRequest.Get(url); 
        web.method = "GET"; 

        yield return web.SendWebRequest(); 
        
        // Any status other than 200 counts as a failure, as does a connection error.
        if (web.result == UnityWebRequest.Result.ConnectionError || web.responseCode != 200) {
            OnLoadingError("Unexpected error, please try again later");
            Debug.LogError(web.error); 
        }
        else {
            var bytes = web.downloadHandler.data; 
            Texture2D tex = new Texture2D(16, 16); 
            tex.LoadImage(bytes); 

            // The raw downloaded bytes, not the decoded texture, are stored as base64.
            string enc = System.Convert.ToBase64String(bytes);
            SaveAvatarToFileServer(playfabId, enc, prompt);
        }

        // Disposed by hand here, since the request is not in a using block.
        web.Dispose(); 
    }
}
