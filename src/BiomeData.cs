/*
 * Serializable containers for one biome: a grid of tile values, a grid of collider flags and a
 * list of props.
 */
using UnityEngine;

[System.Serializable]
public class BiomeData
{
    public ForestData data;
    public int[,] tileGrid;
    public bool[,] colliderGrid;
    public PropData[] props;
}

[System.Serializable]
public class PropData
{
    public string type;
    public (float x, float y, float z) loc;
    public int layerVal;
    public bool addCollider;
    public string customSpriteId;
}
