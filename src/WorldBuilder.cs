/*
 * Keeps the current biome in a scene-wide singleton and builds, saves and loads worlds.
 * GenerateForest sets up a new TilePlacement biome, gives it and its object pools to the pipeline,
 * prepares the editing UI, and then starts a semantic run. Saving and loading pass the biome's
 * data as JSON.
 */
using System.Runtime.CompilerServices;
using Database.Items;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

public class WorldBuilder : MonoBehaviour
{
    public static WorldBuilder Instance;
    public IBiome CurrentBiome { get; private set; }
    [SerializeField] private PipelineRequester pipeline;
    [SerializeField] private ProcgenEditor procgenEditor;
    void Awake()
    {
        // Each Awake overwrites the static reference, so the instance awakened last is the one
        // used.
        Instance = this;
    }
    
    public void GenerateForest(string mapPrompt = "", string mapType = "1")
    {
        GenerateWorld(new TilePlacement());
        SemanticDB.Instance.RunSemantic(mapType, mapPrompt);
    }
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            SaveBiomeData();
        }
        else if (Input.GetKeyDown(KeyCode.N))
        {
            SceneSLSystem.Instance.LoadBiome("MapId_vxxiqyubej", () =>
            {
                Debug.Log("Failed to load map");
            });
        }
    }
    
    private void GenerateWorld(IBiome biome)
    {
        SetNewBiome(biome);
        pipeline.objectPools = biome.getObjectPools();
        pipeline.Init(biome);
        if (procgenEditor) procgenEditor.Init((TilePlacement)biome);
        ((TilePlacement)biome).CheckForColliders();
        EditingUI.Instance.InitEditItemObjects();
    }

    private void SetNewBiome(IBiome newBiome)
    {
        if (CurrentBiome == newBiome)
        {
            return;
        }

        CurrentBiome = newBiome;
    }   
    
    public void SaveBiomeData()
    {
        if (CurrentBiome == null)
        {
            return;
        }
        
        SceneSLSystem.Instance.SaveBiome(JsonConvert.SerializeObject(CurrentBiome.SaveBiome()), true);
    }

    public void LoadBiomeData(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return;
        }
        
        // A load with no biome first generates the default forest, type 1 with an empty prompt, so
        // LoadBiome has a target.
        if (CurrentBiome == null)
        {
            GenerateForest("", "1");
        }
        
        CurrentBiome.LoadBiome(JsonConvert.DeserializeObject<BiomeData>(json));
    }

}
