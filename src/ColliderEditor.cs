/*
 * Edits the box collider of one sprite or pooled object, along with the sprite's name. Init shows
 * the panel, keys the sprite by colliderId, loads the stored collider over HTTP (falling back to
 * the prefab's own collider) and fetches the name. While the panel is open, Update mirrors the
 * collider into a UI rectangle, and a left-button drag on the collider resizes it each frame. Save
 * posts the size and offset and then has the local player's SyncEditing share them. Delete removes
 * the sprite and its stored collider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using Mirror;
using System;
using System.Globalization;
using Newtonsoft.Json;

using System.Collections;
using UnityEngine.Networking;

public class ColliderEditor : MonoBehaviour
{
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private Image spriteImg;
    [SerializeField] private BoxCollider2D imgCollider;
    [SerializeField] private LayerMask layer;
    [SerializeField] private RectTransform colliderVisualizer;
    [SerializeField] private TMP_InputField nameInputField;

    [SerializeField] private Button deleteButton;

    /// <summary>
    /// Both indexes stay -1 unless Init receives a pooled object. With either at -1, the sprite id
    /// is used as the key instead.
    /// </summary>
    private int poolIndex = -1;
    private int objectIndex = -1;
    string colliderId = string.Empty;

    private void Start()
    {
        deleteButton.onClick.AddListener(Delete);
    }

    public void Init(Sprite sprite, int poolIndex, int objectIndex, string spriteId)
    {
        mainPanel.SetActive(true);

        spriteImg.sprite = sprite;
        this.poolIndex = poolIndex;
        this.objectIndex = objectIndex;
        bool isPrebuilt = (poolIndex != -1 && objectIndex != -1);
        // Example: poolIndex 2 and objectIndex 5 give the key "2,5", while poolIndex -1 gives
        // spriteId.
        colliderId = isPrebuilt ? poolIndex + "," + objectIndex : spriteId;

        StartCoroutine(GetCollider());

        AIDB.Instance.GetSpriteName(colliderId, (spriteName) => 
        {
            // With no stored name the field is cleared to null rather than keeping the previous
            // sprite's text.
            nameInputField.text = spriteName != null ? spriteName.name : null;
        });
    }

    IEnumerator GetCollider () 
    {
        // When useCors is set, the collider service address is prefixed with the CORS address.
        string baseUrl = ConstantVars.useCors ? ConstantVars.CORS_URL + ConstantVars.COLLIDER_DB_URL : ConstantVars.COLLIDER_DB_URL;
        string url = baseUrl + "collider?id=" + colliderId;

        using UnityWebRequest request = UnityWebRequest.Get(url);

        yield return request.SendWebRequest();

        bool done = false;
        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            
            // A successful request with an empty body counts as no stored collider and falls
            // through to the prefab default below.
            if (!string.IsNullOrEmpty(responseText))
            {
                done = true;
                ColliderData colliderData = JsonConvert.DeserializeObject<ColliderData>(responseText);
                imgCollider.offset =  new Vector2 (colliderData.offsetX, colliderData.offsetY);
                imgCollider.size = new Vector2 (colliderData.width, colliderData.height);
            }
        }

        if (!done)
        {
            // Fallback order is the selected pooled object's BoxCollider2D, else the custom
            // prefab's. If the chosen one has no BoxCollider2D, imgCollider keeps its current
            // values.
            ObjPoolData.ObjectToPool obj = PipelineRequester.Instance.GetSelectedObject(poolIndex, objectIndex);

            BoxCollider2D collider;
            if (obj != null)
            {
                collider = obj.obj.GetComponent<BoxCollider2D>();
            }
            else
            {
                collider = PipelineRequester.Instance.customPrefab.GetComponent<BoxCollider2D>();
            }
            if (collider)
            {
                imgCollider.offset = collider.offset;
                imgCollider.size = collider.size;
            }
        }
    }

    IEnumerator SaveCollider () 
    {
        string baseUrl = ConstantVars.useCors ? ConstantVars.CORS_URL + ConstantVars.COLLIDER_DB_URL : ConstantVars.COLLIDER_DB_URL;
        string url = baseUrl + "collider";

        var form = new WWWForm();
        form.AddField("id", colliderId);
        // InvariantCulture keeps the decimal point fixed, so 1.5 is sent as "1.5" even where the
        // locale would write "1,5".
        form.AddField("offsetX", imgCollider.offset.x.ToString(CultureInfo.InvariantCulture));
        form.AddField("offsetY", imgCollider.offset.y.ToString(CultureInfo.InvariantCulture));
        form.AddField("width", imgCollider.size.x.ToString(CultureInfo.InvariantCulture));
        form.AddField("height", imgCollider.size.y.ToString(CultureInfo.InvariantCulture));

        using UnityWebRequest request = UnityWebRequest.Post(url, form);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            // Other clients learn of the change only after the server accepts it; a failed post is
            // just logged.
            NetworkClient.localPlayer.GetComponent<SyncEditing>().DoUpdateColliders(colliderId, imgCollider.offset.x, imgCollider.offset.y, imgCollider.size.x, imgCollider.size.y);
        }
        else
        {
            Debug.Log("Error: " + request.error);
        }
    }

    IEnumerator DeleteCollider (Action<bool> callback) 
    {
        string baseUrl = ConstantVars.useCors ? ConstantVars.CORS_URL + ConstantVars.COLLIDER_DB_URL : ConstantVars.COLLIDER_DB_URL;
        string url = baseUrl + "collider?id=" + colliderId;

        using UnityWebRequest request = UnityWebRequest.Delete(url);

        yield return request.SendWebRequest();

        // Reports the outcome to the caller as true or false, and failures are also logged.
        if (request.result == UnityWebRequest.Result.Success)
        {
            callback(true);
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(false);
        }
    }

    public void Close()
    {
        mainPanel.SetActive(false);
    }

    public void Save()
    {
        // An empty id means Init has not run, so there is nothing to save.
        if (String.IsNullOrEmpty(colliderId))
        {
            return;
        }

        // The collider post and the name update run independently. The name is only sent when the
        // field is non-empty, so clearing the field leaves the old name stored.
        StartCoroutine(SaveCollider());
        if (!String.IsNullOrEmpty(nameInputField.text))
        {
            AIDB.Instance.SetSpriteName(colliderId, nameInputField.text, (id) => 
            {
                
            });
        }

    }

    public void Delete()
    {
        if (String.IsNullOrEmpty(colliderId))
        {
            return;
        }

        // The panel closes only once the sprite deletion succeeds. The collider deletion runs
        // alongside it and its result is ignored.
        AIDB.Instance.DeleteSprite(colliderId, (success) => 
        {
            if (success)
            {
                Close();
            }
        });

        StartCoroutine(DeleteCollider((success) => {}));
        // Called right away, without waiting for either deletion to finish.
        EditingUI.Instance.InitEditItemObjects();
    }

    private void Update()
    {
        // The visualizer sits on the collider's world-space centre and takes the collider's
        // unscaled size as its sizeDelta.
        colliderVisualizer.position = new Vector3(imgCollider.bounds.center.x, imgCollider.bounds.center.y, 0);
        colliderVisualizer.sizeDelta = new Vector2(imgCollider.size.x, imgCollider.size.y);

        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit2D hit = Physics2D.Raycast(Input.mousePosition, Camera.main.transform.forward);
            if (hit)
            {
                if (hit.collider == imgCollider)
                {
                    // Each press on the collider starts one resize routine, which runs until the
                    // button is released.
                    StartCoroutine(UpdaterRoutine());
                }
            }
        }
    }

    private IEnumerator UpdaterRoutine()
    {
        Vector3 prev = Input.mousePosition;

        while (Input.GetMouseButton(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            Vector3 imgColPos = imgCollider.transform.position;
            // Direction is the pointer relative to the collider's transform, and its signs pick
            // whether each axis grows or shrinks.
            Vector3 direction = mousePosition - imgColPos;

            Vector3 difference = mousePosition - prev;
            prev = mousePosition;

            // Example: a 50-pixel move in a 0.02 s frame gives 50 / 100 * 0.02 = 0.01 units.
            float mag = difference.magnitude / 100 * Time.deltaTime;

            // A pointer to the right widens the collider, otherwise it narrows. Only size changes,
            // so the box grows or shrinks equally about its offset.
            if (direction.x > 0)
			{
                imgCollider.size = new Vector2(imgCollider.size.x + mag, imgCollider.size.y);
			}
			else
			{
                imgCollider.size = new Vector2(imgCollider.size.x - mag, imgCollider.size.y);
            }

            // The same rule applies on the vertical axis: above grows the height, below shrinks
            // it.
            if (direction.y > 0)
			{
                imgCollider.size = new Vector2(imgCollider.size.x, imgCollider.size.y + mag);
            }
            else
			{
                imgCollider.size = new Vector2(imgCollider.size.x, imgCollider.size.y - mag);
            }

            yield return null;
        }
       
    }
}
