using System.Collections.Generic;
using UnityEngine;
using InteliMap;

/// <summary>
/// Implementing this interface means that your class can be used with the world builder
/// </summary>
public interface IBiome {
    public void Init();
    public int getMaxY();
    /// <summary>
    /// Shift maps over in the biome
    /// </summary>
    public void MoveMap(int x, int y);
    public List<ObjectPool> getObjectPools();
    /// <returns>A random position within the biome for a new object (whatever kind)</returns>
    public Vector3 getRandomPosition();
    /// <summary>
    /// Converts the biome into JSON
    /// </summary>
    public string GetMapJSON();
    /// <summary>
    /// Put all pertinent information about your biome into a BiomeData object
    /// </summary>
    public BiomeData SaveBiome();
    /// <summary>
    /// Load a biome represented by BiomeData into this IBiome
    /// </summary>
    public void LoadBiome(BiomeData data);
}
