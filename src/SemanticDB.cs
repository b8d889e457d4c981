/*
 * Fetches images from a semantic database web service by query and type, from a singleton
 * MonoBehaviour that survives scene loads. GetImage returns the parsed SemanticObject, or null
 * when the request fails. GetImages sends one request per query, in order, and turns each base64
 * payload into a Texture2D. RunSemantic builds a map-themed query and calls GetImage once per
 * configured object name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class SemanticDB : MonoBehaviour
{
    #region GENERAL_PATTERNS
    public static SemanticDB Instance { get; private set; }

    [SerializeField] private string[] forestObjects;
    [SerializeField] private string[] dungeonObjects;

    private void Awake()
    {
        // A second instance destroys itself, so the first one created stays the single Instance.
        if(Instance)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            DontDestroyOnLoad(this);
            Instance = this;
        }
    }
    #endregion

    public void GetImage(string query, string type, Action<SemanticObject> callback)
    {
        StartCoroutine(GetImageRoutine(query, type, callback));
    }

    /// <summary>
    /// When ConstantVars.useCors is set, the CORS proxy URL is put in front of the database URL.
    /// </summary>
    private string semanticDBURL => (ConstantVars.useCors ? ConstantVars.CORS_URL : "") + ConstantVars.SEMANTIC_DB_URL;

    public void GetImages(string[] queries, string[] types, (int, int)[] wH, string[] spriteNames, PipelineRequester.LoadImageCallback callback)
    {
        StartCoroutine(GetImagesRoutine(queries, types, wH, spriteNames, callback));
    }

    private IEnumerator GetImageRoutine(string query, string type, Action<SemanticObject> callback)
    {
        // Both values are URL-escaped, so a query such as "dark forest" is sent as
        // "dark%20forest".
        string url = semanticDBURL + $"query_data?query={Uri.EscapeDataString(query)}&type={Uri.EscapeDataString(type)}";

        using UnityWebRequest request = UnityWebRequest.Get(url);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            SemanticObject semanticObject = JsonConvert.DeserializeObject<SemanticObject>(responseText);

            callback(semanticObject);
        }
        else
        {
            Debug.LogError("Error: " + request.error);
            callback(null);
        }
    }

    private IEnumerator GetImagesRoutine(
    string[] queries,
    string[] types,
    (int, int)[] wH,
    string[] spriteNames,
    PipelineRequester.LoadImageCallback callback)
    {
        List<TextureObject> textures = new List<TextureObject>();
        List<string> b64Strings = new List<string>();

        for (int i = 0; i < queries.Length; i++)
        {
            // Digits and hyphens are stripped, so a type of "tree-2" is sent as "tree". This
            // writes into the caller's array.
            types[i] = Regex.Replace(types[i], @"[\d-]", string.Empty);

            string url = semanticDBURL + $"query_data?query={Uri.EscapeDataString(queries[i])}&type={Uri.EscapeDataString(types[i])}";

            using UnityWebRequest request = UnityWebRequest.Get(url);

            // Each request finishes before the next one starts, so total time grows with the
            // number of queries.
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string responseText = request.downloadHandler.text;
                SemanticObject semanticObject = JsonConvert.DeserializeObject<SemanticObject>(responseText);

                string b64 = semanticObject.image_data;
                if (!string.IsNullOrEmpty(b64))
                {
                    // A prefix of ConstantVars.B64_COUNT characters is removed before decoding.
                    b64 = b64.Substring(ConstantVars.B64_COUNT);
                    byte[] bytes = Convert.FromBase64String(b64);
                    // The width and height only set the starting size, because LoadImage resizes
                    // the texture to the decoded image.
                    Texture2D tex = new Texture2D(wH[i].Item1, wH[i].Item2);
                    tex.LoadImage(bytes);

                    Debug.Log(spriteNames[i]);

                    textures.Add(new TextureObject { spriteName = spriteNames[i], texture = tex });
                    // The stored string still has the prefix that was removed before decoding.
                    b64Strings.Add(semanticObject.image_data); // Add the Base64 string to the list
                }
                else
                {
                    textures.Add(null); // Handle the case where there's no image data
                    b64Strings.Add(string.Empty); // Ensure that there is an empty string for missing images
                }
            }
            else
            {
                // A failed request also adds placeholders, so both arrays stay index-aligned with
                // queries.
                Debug.LogError("Error: " + request.error);
                textures.Add(null);
                b64Strings.Add(string.Empty);
            }
        }

        callback.Invoke(textures.ToArray(), b64Strings.ToArray()); // Return both textures and Base64 strings in the callback
    }

    public void RunSemantic(string mapType, string mapPrompt)
    {
        // A mapType of "1" selects the forest list and type. Any other value, null included,
        // selects dungeon.
        string[] objects = mapType == "1" ? forestObjects : dungeonObjects;
        string type = mapType == "1" ? "forest" : "dungeon";

        for (int i = 0; i < objects.Length; i++)
        {
            GetImage(type + " " + mapPrompt, objects[i], semanticObject =>
            {
            });
        }
    }
}
