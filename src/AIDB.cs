/*
 * Client of the sprite database at ConstantVars.AI_DB_URL, kept across scenes: saves generated
 * sprites as data URLs and reads back their data, ids and names, renames and deletes them.
 * Callbacks run on the main thread once the request has finished; GetSpriteIDs, GetSpriteName
 * and SetSpriteName pass null on failure, DeleteSprite false, and SaveSprite and GetSpriteData
 * only call back with a result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class AIDB : MonoBehaviour
{
    /// <summary>
    /// Instance is set by the first AIDB to wake. Later ones destroy themselves, so it stays the
    /// first.
    /// </summary>
    public static AIDB Instance;

    /// <summary>
    /// Paths are appended straight onto this URL, so the base must end where a path can follow, as
    /// in base + "sprite?id=7". With useCors, the CORS prefix comes first and the database URL
    /// after it.
    /// </summary>
    private string BaseUrl => ConstantVars.useCors ? ConstantVars.CORS_URL + ConstantVars.AI_DB_URL : ConstantVars.AI_DB_URL;

    void Awake()
    {
        // A second AIDB, for example one from a scene that is loaded again, removes its whole
        // GameObject. The kept one remains Instance.
        if (Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
    }

    /// <summary>
    /// Every call starts its own coroutine on this object, so several requests can be in flight at
    /// once and their callbacks may arrive in any order.
    /// </summary>
    public void SaveSprite(string mapId, string dataUrl, int isInCollection, int width, int height, string name, string isProp, Action<SpriteId> onSaved)
    {
        StartCoroutine(PostSprite(mapId, dataUrl, isInCollection, width, height, name, isProp, onSaved));
    }

    public void GetSpriteData(string id, Action<SpriteData> callback)
    {
        StartCoroutine(LoadSpriteData(id, callback));
    }

    public void GetSpriteIDs(Action<List<SpriteId>> callback)
    {
        StartCoroutine(LoadSpriteIDs(callback));
    }

    public void GetSpriteName(string id, Action<SpriteName> callback)
    {
        StartCoroutine(LoadSpriteName(id, callback));
    }

    public void SetSpriteName(string id, string name, Action<SpriteId> callback)
    {
        StartCoroutine(PostSpriteName(id, name, callback));
    }

    public void DeleteSprite(string id, Action<bool> callback)
    {
        StartCoroutine(DeleteSpriteRequest(id, callback));
    }

    IEnumerator PostSprite(string mapId, string dataUrl, int isInCollection, int width, int height, string name, string isProp, Action<SpriteId> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", dataUrl);
        form.AddField("mapId", mapId);
        // The numbers go as decimal text fields, so a width of 32 is sent as "32". isProp is
        // already a string and is sent as given.
        form.AddField("isInCollection", isInCollection.ToString());
        form.AddField("width", width.ToString());
        form.AddField("height", height.ToString());
        form.AddField("name", name);
        form.AddField("isProp", isProp);

        UnityWebRequest request = UnityWebRequest.Post(BaseUrl + "sprite", form);

        // The coroutine resumes here once the request has finished, whether it succeeded or
        // failed.
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            // If the body is not valid JSON for SpriteId, JsonConvert throws here. The coroutine
            // then stops and the callback is not called.
            callback(JsonConvert.DeserializeObject<SpriteId>(request.downloadHandler.text));
        }
        else
        {
            Debug.Log("Error: " + request.error);
        }
    }

    IEnumerator LoadSpriteData(string id, Action<SpriteData> callback)
    {
        UnityWebRequest request = UnityWebRequest.Get(BaseUrl + "sprite?id=" + id);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            SpriteData spriteData = JsonConvert.DeserializeObject<SpriteData>(request.downloadHandler.text);
            // A body of JSON null deserializes to null, and then nothing is called back.
            if (spriteData != null)
            {
                callback(spriteData);
            }
        }
        else
        {
            Debug.Log("Error: " + request.error);
        }
    }

    IEnumerator LoadSpriteIDs(Action<List<SpriteId>> callback)
    {
        UnityWebRequest request = UnityWebRequest.Get(BaseUrl + "sprite_ids");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            // A server list of [] gives an empty list, while a failed request gives null, so
            // callers can tell the two apart.
            callback(JsonConvert.DeserializeObject<List<SpriteId>>(request.downloadHandler.text));
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(null);
        }
    }

    IEnumerator LoadSpriteName(string id, Action<SpriteName> callback)
    {
        UnityWebRequest request = UnityWebRequest.Get(BaseUrl + "sprite_name?id=" + id);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            callback(JsonConvert.DeserializeObject<SpriteName>(request.downloadHandler.text));
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(null);
        }
    }

    IEnumerator PostSpriteName(string id, string name, Action<SpriteId> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("name", name);

        UnityWebRequest request = UnityWebRequest.Post(BaseUrl + "sprite_name", form);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            callback(JsonConvert.DeserializeObject<SpriteId>(request.downloadHandler.text));
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(null);
        }
    }

    IEnumerator DeleteSpriteRequest(string id, Action<bool> callback)
    {
        UnityWebRequest request = UnityWebRequest.Delete(BaseUrl + "sprite?id=" + id);

        yield return request.SendWebRequest();

        // Success means the request completed with a 2xx status. A 404 or a 500 gives a protocol
        // error, and the callback gets false.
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
}
