/*
 * Saves a world grid as JSON through SceneSLSystem and reads saved worlds from PlayFab title data.
 * Each title-data value is a MapData whose data field holds a second JSON document with the grid,
 * and grids with no cells are dropped. The callback runs only on success, and a failed request
 * just logs the error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Helpers.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using WorldBuilding;

public static class WorldSaveLoadManager
{
    private static string WorldFileNamePrefix = "World_";
    private static string WorldFileFormat = ".json";
    
    public static void Save(WorldGridModel gridModel)
    {
        string json = JsonHelper.SerializeObject(gridModel);
        Debug.Log(json);
        SceneSLSystem.Instance.SaveBiome(json, true);
    }

    public static void GetWorldsToLoad(Action<WorldGridModel[]> callback)
    {
        List<WorldGridModel> worldsToLoad = new();

        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), (result) =>
        {
            foreach (KeyValuePair<string, string> item in result.Data)
            {
                MapData rawData = JsonHelper.DeserializeObject<MapData>(item.Value);
                WorldGridModel gridModel = JsonHelper.DeserializeObject<WorldGridModel>(rawData.data);
                bool hasAnyItems = gridModel.Cells.Count > 0;
                if (hasAnyItems)
                    worldsToLoad.Add(gridModel);
            }
            // Runs once, after every title-data entry has been processed.
            callback(worldsToLoad.ToArray());
        }, (error) =>
        {
            Debug.Log("Got error getting titleData:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Tries World_1.json, World_2.json and so on under the root until one does not exist. With the
    /// first two present it returns World_3.json.
    /// </summary>
    private static string GetFreeWorldFileName()
    {
        int worldCounter = 1;
        string path;

        do
        {
            path = $"{GetPathToRootDirectory()}/{WorldFileNamePrefix}{worldCounter}{WorldFileFormat}";
            worldCounter++;
        } while (File.Exists(path));

        return path;
    }

    private static string GetPathToRootDirectory()
    {
        return "C://";
    }
}
