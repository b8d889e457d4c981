/*
 * Settings of the forest biome: the forest generator, the twelve object pools, the tilemap prefab,
 * the tiles by id with and without collider, and the pool types spawned around trees.
 */
using System.Collections.Generic;
using UnityEngine;

public class TilePlacementData : ScriptableObject
{
    public Forest forest;

    public ObjPoolData treePool;
    public ObjPoolData grassPool;
    public ObjPoolData rockPool;
    public ObjPoolData bigRocksPool;
    public ObjPoolData bushPool;
    public ObjPoolData deadTreePool;
    public ObjPoolData mashroomPool;
    public ObjPoolData grassRockPool;
    public ObjPoolData liliesPool;
    public ObjPoolData dirtRockPool;
    public ObjPoolData tallGrassPool;
    public ObjPoolData flowerPool;

    public GameObject prefab;

    public TileObj[] tiles;
    public TileObj[] colliderTiles;

    public List<string> objectsAroundTrees;
}
