/*
 * Settings for one forest map, kept as a serializable struct so Forest can save and load them as
 * JSON. Most fields hold fractions between 0 and 1 or tile ids, and Default gathers the standard
 * values.
 */
using System;
using UnityEngine;

[Serializable]
public struct ForestData
{
    public float lakesProbability;
    public int minPondSize;
    public int grassTileId;
    public int dirtTileId; 
    public int waterTileId;
    public float tallGrassTilesAroundLake_Probability; 
    public float generalProp_Probability;
    public float minTreeDistance;
    public float bushes_Probability; 
    public float propsAroundTrees_Probability; 
    public float rocksInsideLakes_Probability; 
    public float liliesInsideLakes_Probability; 
    public float rocksInsideDirt_Probability; 
    public int secondLayerNoiseVariability; 
    public float flowers_grass_Probability; 
    public float flowers_Probability;
    public float treeClumbsProbability;
    /// <summary>
    /// Divisor for the noise coordinates in Perlin; Forest replaces it with a random value from its
    /// own range on Init.
    /// </summary>
    public float magnification;
 

    /// <summary>
    /// Because this is a struct, assigning Default copies it, so the change Forest.SetDefault makes
    /// to its copy leaves Default as it is.
    /// </summary>
    public static ForestData Default = new ForestData()
    {
        lakesProbability = 0.25f,
        minPondSize = 5,
        grassTileId = 0,
        dirtTileId = 1, 
        waterTileId = 2,
        tallGrassTilesAroundLake_Probability = 0.5f, 
        generalProp_Probability = 0.2f, 
        minTreeDistance = 3f,
        bushes_Probability = 0.05f, 
        propsAroundTrees_Probability = 0.2f, 
        rocksInsideLakes_Probability = 0.1f, 
        liliesInsideLakes_Probability = 0.4f, 
        rocksInsideDirt_Probability = 0.2f, 
        flowers_grass_Probability = 0.05f, 
        flowers_Probability = 0.6f,
        secondLayerNoiseVariability = 4,
        treeClumbsProbability = 0.2f,
        magnification = 21
    };
}
