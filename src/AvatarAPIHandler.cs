/*
 * Wraps the avatar database's REST endpoints as coroutines, which the caller must run with
 * StartCoroutine. Each builds its URL from AVATAR_DB_URL and puts CORS_URL in front when useCors
 * is true. It sends one request and then reports through the callback exactly once: the parsed
 * result on success, or null (false for DeleteAvatar) after logging request.error on any failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class AvatarAPIHandler : MonoBehaviour {

    public IEnumerator GetAvatarData(string avatarId, Action<AvatarData> callback)
    {
        // avatarId is appended to the query string exactly as given.
        string url = (ConstantVars.useCors? ConstantVars.CORS_URL + ConstantVars.AVATAR_DB_URL: ConstantVars.AVATAR_DB_URL) + "avatar?id=" + avatarId;
        using UnityWebRequest request = UnityWebRequest.Get(url);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            AvatarData avatarData = JsonConvert.DeserializeObject<AvatarData>(responseText);
            // B64_STR is the 22-character "data:image/png;base64," prefix, and B64_COUNT is 22.
            // Cutting that many characters leaves only the base64 payload, so callers get bare
            // image data whether or not the server added the prefix.
            if (avatarData.Data.StartsWith(ConstantVars.B64_STR))
            {
                avatarData.Data = avatarData.Data.Substring(ConstantVars.B64_COUNT);
            }
            callback(avatarData);
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(null);
        }
    }

    /// <summary>
    /// Posts owner and data as form fields. The reply's Id is read with JsonUtility, which matches
    /// field names exactly, so the JSON key must be "Id".
    /// </summary>
    public IEnumerator SaveAvatar(string ownerId, string avatarData, Action<AvatarId> callback)
    {
        string url = (ConstantVars.useCors? ConstantVars.CORS_URL + ConstantVars.AVATAR_DB_URL: ConstantVars.AVATAR_DB_URL) + "avatar";
        WWWForm form = new WWWForm();
        form.AddField("owner", ownerId);
        form.AddField("data", avatarData);

        using UnityWebRequest request = UnityWebRequest.Post(url, form);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            AvatarId avatarId = JsonUtility.FromJson<AvatarId>(responseText);
            callback(avatarId);
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(null);
        }
    }

    public IEnumerator DeleteAvatar(string avatarId, Action<bool> callback)
    {
        string url = (ConstantVars.useCors? ConstantVars.CORS_URL + ConstantVars.AVATAR_DB_URL: ConstantVars.AVATAR_DB_URL) + "avatar?id=" + avatarId;
        using UnityWebRequest request = UnityWebRequest.Delete(url);

        yield return request.SendWebRequest();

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

    /// <summary>
    /// The reply body is handed over as unparsed text, unlike GetAvatarIdsOf, which deserializes
    /// it.
    /// </summary>
    public IEnumerator GetAvatarIds(Action<string> callback)
    {
        string url = (ConstantVars.useCors? ConstantVars.CORS_URL + ConstantVars.AVATAR_DB_URL: ConstantVars.AVATAR_DB_URL) + "avatar_ids";
        using UnityWebRequest request = UnityWebRequest.Get(url);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            callback(responseText);
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(null);
        }
    }

    public IEnumerator GetAvatarIdsOf(string ownerId, Action<List<AvatarId>> callback)
    {
        string url = (ConstantVars.useCors? ConstantVars.CORS_URL + ConstantVars.AVATAR_DB_URL: ConstantVars.AVATAR_DB_URL) + "avatar_ids_of?owner=" + ownerId;
        using UnityWebRequest request = UnityWebRequest.Get(url);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            // Newtonsoft matches JSON keys to AvatarId.Id without regard to case by default.
            List<AvatarId> avatarIds = JsonConvert.DeserializeObject<List<AvatarId>>(responseText);
            callback(avatarIds);
        }
        else
        {
            Debug.Log("Error: " + request.error);
            callback(null);
        }
    }



}
