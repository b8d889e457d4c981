/*
 * Saves and loads maps as PlayFab title data, through the server API as the game's server does. A save stores a MapData under a new "MapId_" key
 * and logs the key; a load reads the key back and hands its data to WorldBuilder, or calls
 * onFailure when the key is unknown.
 */
using System;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ServerModels;
using UnityEngine;

public class SceneSLSystem : MonoBehaviour
{
    public static SceneSLSystem Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void SaveBiome(string json, bool isPublic)
    {
        string mapId = "MapId_" + Utils.CreateRandomString();
        MapData mapData = new MapData()
        {
            ownerId = PlayFabSettings.staticPlayer?.PlayFabId,
            isPublic = isPublic,
            data = json
        };

        PlayFabServerAPI.SetTitleData(new SetTitleDataRequest() { Key = mapId, Value = JsonConvert.SerializeObject(mapData) },
            (result) => { Debug.Log("Map saved as " + mapId); },
            (error) => { Debug.Log(error.GenerateErrorReport()); });
    }

    public void LoadBiome(string mapId, Action onFailure)
    {
        PlayFabServerAPI.GetTitleData(new GetTitleDataRequest(), (result) =>
        {
            if (result.Data == null || !result.Data.ContainsKey(mapId))
            {
                onFailure?.Invoke();
                return;
            }

            MapData mapData = JsonConvert.DeserializeObject<MapData>(result.Data[mapId]);
            WorldBuilder.Instance.LoadBiomeData(mapData.data);
        }, (error) =>
        {
            Debug.Log(error.GenerateErrorReport());
            onFailure?.Invoke();
        });
    }
}
