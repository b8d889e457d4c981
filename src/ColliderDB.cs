using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

/// <summary>
/// Persistent singleton cache of collider shapes loaded over HTTP. Start fetches the id list, then
/// starts one LoadCollider coroutine per id. The colliders therefore arrive in any order and only
/// fill in over time. GetCollider returns null for an id until its data has arrived. Failed
/// requests, and an id list that fails to load, are dropped without logging or retry.
/// </summary>
public class ColliderDB : MonoBehaviour {
    List<ColliderData> colliders = new List<ColliderData>();
    public static ColliderDB Instance;

    void Awake()
    {
        // A later copy destroys its GameObject, so the first instance and its cache survive scene
        // loads.
        if(Instance) {
            Destroy(gameObject);
        } else {
            Instance = this;
            DontDestroyOnLoad(this);
        }
    }

    private void Start()
    {
        StartCoroutine(LoadCollidersIDs());
    }

    IEnumerator LoadCollidersIDs()
    {
        // The CORS prefix is used only when useCors is true.
        string url = (ConstantVars.useCors? ConstantVars.CORS_URL + ConstantVars.COLLIDER_DB_URL: ConstantVars.COLLIDER_DB_URL) + "collider_ids";
        using UnityWebRequest request = UnityWebRequest.Get(url);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            List<ColliderId> colliderIds = JsonConvert.DeserializeObject<List<ColliderId>>(responseText);
            for(int i = 0; i < colliderIds.Count; i++)
            {
                StartCoroutine(LoadCollider(colliderIds[i].id));
            }
        }
    }

    IEnumerator LoadCollider(string colliderId)
    {
        string url = (ConstantVars.useCors? ConstantVars.CORS_URL + ConstantVars.COLLIDER_DB_URL: ConstantVars.COLLIDER_DB_URL) + "collider?id=" + colliderId;
        using UnityWebRequest request = UnityWebRequest.Get(url);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseText = request.downloadHandler.text;
            // An empty body on a successful request is skipped, so no null entry reaches the list.
            if(!string.IsNullOrEmpty(responseText))
            {
                ColliderData colliderData = JsonConvert.DeserializeObject<ColliderData>(responseText);
                // Contains compares by reference, because ColliderData does not override Equals. A
                // freshly deserialized object is never already in the list, so an id that is
                // fetched twice is stored twice.
                if(!colliders.Contains(colliderData))
                {
                    colliders.Add(colliderData);
                }
                // A world generated before the collider arrived takes it now.
                if (WorldBuilder.Instance && WorldBuilder.Instance.CurrentBiome is TilePlacement forest)
                    forest.CheckForColliders();
            }
        }
    }

    /// <summary>
    /// This is a linear scan that returns the first match by id, so for duplicates the earliest
    /// arrival wins.
    /// </summary>
    public ColliderData GetCollider(string colliderId)
    {
        for(int i = 0; i < colliders.Count; i++)
        {
            if(colliders[i].id == colliderId)
            {
                Debug.Log("found collider: " + colliderId);
                return colliders[i];
            }
        }

        return null;
    }
}

public class ColliderId {
    public string id;
}
