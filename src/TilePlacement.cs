/*
 * Builds and manages a tile-based forest on one shared Unity Tilemap. It splits the world into
 * square chunks keyed "i,j", fills each from Perlin noise, carves lakes and dirt paths, and then
 * places pooled props. Per-chunk state lives in several dictionaries that all share the same chunk
 * id string: the 0/1 grass, dirt and water flag grids, the baseGrid tile codes, the colliderGrid,
 * the props records and the live objects. Init must run first, because it loads the settings,
 * fills the pools, registers the chunk table, generates chunk "0,0" and places the local player.
 * Most editing, saving and loading members work only on chunk "0,0", and GetMapJSON serializes its
 * BiomeData with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using Newtonsoft.Json;
using PathFind;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Tilemaps;
using Random = UnityEngine.Random;

/// <summary>
/// Generation state and editing API for the forest biome; every chunk-keyed dictionary below must
/// hold an entry for a chunk before any stage indexes it with that chunk's id.
/// </summary>
public class TilePlacement : IBiome
{
    /// <summary>
    /// One pool per prop category. spawnObject draws from these by an exact category name, and
    /// getPoolOfType maps saved type strings back onto the same pools when a biome is loaded.
    /// </summary>
    private ObjectPool treePool = new ObjectPool();
    private ObjectPool grassPool = new ObjectPool();
    private ObjectPool rockPool = new ObjectPool();
    private ObjectPool bigRocksPool = new ObjectPool();
    private ObjectPool bushPool = new ObjectPool();
    private ObjectPool deadTreePool = new ObjectPool();
    private ObjectPool mashroomPool = new ObjectPool();
    private ObjectPool grassRockPool = new ObjectPool();
    private ObjectPool liliesPool = new ObjectPool();
    private ObjectPool dirtRockPool = new ObjectPool();
    private ObjectPool tallGrassPool = new ObjectPool();
    private ObjectPool flowerPool = new ObjectPool();
    /// <summary>
    /// Flag grids indexed [x][y], holding 1 where the cell is that terrain and 0 otherwise.
    /// GenerateMap creates them empty and SpawnBaseGrid appends their rows, so nothing may index
    /// them before those two steps have run.
    /// </summary>
    private Dictionary<string, List<List<int>>> grassGrid = new Dictionary<string, List<List<int>>>();
    private Dictionary<string, List<List<int>>> dirtGrid = new Dictionary<string, List<List<int>>>();
    private Dictionary<string, List<List<int>>> waterGrid = new Dictionary<string, List<List<int>>>();
    /// <summary>
    /// Ids of chunks already generated; GenerateMap checks this list so a chunk is built only once
    /// and is afterwards just reactivated.
    /// </summary>
    private List<string> generatedMaps = new List<string>();

    /// <summary>
    /// Live GameObjects per chunk. Several lookups find an entry by exact float position plus clean
    /// name, so objects that are moved after being added stop matching.
    /// </summary>
    private Dictionary<string, List<GameObject>> objects = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Init registers every chunk id here as false, and GenerateMap sets an entry to true when it
    /// builds or reactivates that chunk.
    /// </summary>
    private Dictionary<string, bool> mapStatus = new Dictionary<string, bool>();

    /// <summary>
    /// Guards SpawnBaseLayer, so all chunks draw into the single Tilemap it creates, each at its
    /// own cell offset.
    /// </summary>
    private bool layersSpawned = false;
    
    /// <summary>
    /// getCenter writes its result into this field and returns it.
    /// </summary>
    private Vector3 centerChecker = new Vector3Int(0, 0, 0);
    private Vector3 playerPos = new Vector3Int(0, 0, 0);

    /// <summary>
    /// The one Tilemap shared by all chunks. It is null until the first GenerateMap call runs
    /// SpawnBaseLayer.
    /// </summary>
    public Tilemap baseMap { get; private set; } = null;

    [Serializable]
    public class MapObj
    {
        public int layer;
        public Tilemap map;
    }


    /// <summary>
    /// Chunk table filled by Init with 100 x 100 entries for i and j in [-50, 50). MoveMap scans it
    /// linearly.
    /// </summary>
    private List<MapGrid> _maps = new List<MapGrid>();

    /// <summary>
    /// Saved-prop records per chunk, with world positions. SaveBiome writes them out and the lookup
    /// helpers search them.
    /// </summary>
    private Dictionary<string, List<PropData>> props = new Dictionary<string, List<PropData>>();
    /// <summary>
    /// Chunk-local cells that chunk "0,0" occupied at generation. getRandomPosition avoids them.
    /// The list is empty when ArgumentReader requests an empty map.
    /// </summary>
    private List<Vector3Int> cProps = new List<Vector3Int>();

    /// <summary>
    /// Registry entry for one chunk. startX and startY equal i and j times the forest size in cell
    /// units, and MoveMap recomputes them for generated chunks.
    /// </summary>
    [Serializable]
    public class MapGrid
    {
        public string mapId;
        public int startX;
        public int startY;

        public int i;
        public int j;
    }

    /// <summary>
    /// Tile codes per chunk, indexed [x,y]. LoadBiome reads -1 as empty, 1 as grass, 2 as dirt and
    /// 3 as water. SpawnBaseGrid writes the raw grassTileId, while the lake, pond and path stages
    /// write 3, 1 and 2.
    /// </summary>
    private Dictionary<string, int[,]> baseGrid = new Dictionary<string, int[,]>();
    /// <summary>
    /// True where a cell should use the collider tile variant. Init marks water (code 3) in chunk
    /// "0,0", and SetTile overwrites single cells.
    /// </summary>
    private Dictionary<string, bool[,]> colliderGrid = new Dictionary<string, bool[,]>();

    public int ForestSize { get => data.forest.Size; }
    /// <summary>
    /// Chunk edge length in world units, floored. For example, a Size of 50 with a TILE_SIZE of 2
    /// gives 100.
    /// </summary>
    public int RealForestSize { get => Mathf.FloorToInt(ConstantVars.TILE_SIZE * data.forest.Size); }

    public TilePlacementData data { get; private set; }
    /// <summary>
    /// Set by Init to forest size times 100. spawnObject subtracts a prop's row from it to get a
    /// sorting order, so props in lower rows draw in front.
    /// </summary>
    public int maxY { get; private set; }

    private UnityEngine.Grid gridLayout;

    public Forest getForest => data.forest;

    public string GetMapJSON()
    {
        // Serializes the same BiomeData that SaveBiome builds, so it has the same precondition
        // that chunk "0,0" exists.
        return JsonConvert.SerializeObject(SaveBiome());
    }

    /// <summary>
    /// Snapshots chunk "0,0" for saving. The prop records are copied into a new array, but the tile
    /// and collider arrays are the live instances held in the dictionaries.
    /// </summary>
    public BiomeData SaveBiome()
    {
        // Throws KeyNotFoundException if chunk "0,0" was never generated, so Init must come first.
        PropData[] savedProps = new PropData[props["0,0"].Count];

        for (int i = 0; i < savedProps.Length; i++)
        {
            savedProps[i] = props["0,0"][i];
        }

        BiomeData biomeData = new BiomeData()
        {
            data = this.getForest.data,
            tileGrid = baseGrid["0,0"],
            colliderGrid = colliderGrid["0,0"],
            props = savedProps
        };

        return biomeData;
    }
    
    /// <summary>
    /// Restores chunk "0,0" from saved data. It replaces the forest settings and grids, redraws
    /// every tile, then rebuilds each prop either from a pool or as a custom prefab, reapplying its
    /// sprite, sorting order and collider. A null argument returns without changing anything.
    /// </summary>
    public void LoadBiome(BiomeData data)
    {
        if (data == null)
            return;
        
        // getForest is data.forest, so this assignment also changes what this.data.forest.data
        // reads below. The dirt and water ids therefore come from the loaded settings.
        this.getForest.data = data.data;
        
        string id = "0,0";

        foreach (var pool in getObjectPools())
        {
            // Every pool is reset before props are drawn from them again for the loaded layout.
            pool.Reset();
        }

        // The loaded arrays are stored as they are, so later SetTile calls write straight into the
        // caller's BiomeData arrays.
        if (colliderGrid.ContainsKey(id))
            colliderGrid[id] = data.colliderGrid;
        else
            colliderGrid.Add(id, data.colliderGrid);
        
        if (baseGrid.ContainsKey(id))
            baseGrid[id] = data.tileGrid;
        else
            baseGrid.Add(id, data.tileGrid);

        // The loop bounds come from the existing grassGrid rows, so the loaded arrays must be at
        // least that large in both dimensions. Any extra saved cells are ignored.
        for (int x = 0; x < grassGrid[id].Count; x++)
        {
            for (int y = 0; y < grassGrid[id][x].Count; y++)
            {
                // Code -1 clears all three flags and removes the tile.
                if (data.tileGrid[x, y] == -1)
                {
                    grassGrid[id][x][y] = 0;
                    dirtGrid[id][x][y] = 0;
                    waterGrid[id][x][y] = 0;
                    
                    baseMap.SetTile(new Vector3Int(x, y, 0), null);
                }
                else
                {
                    // Codes 1, 2 and 3 set exactly one flag. Any other code, such as 0, leaves all
                    // flags at 0 but still draws the grass tile, because tileId stays at
                    // grassTileId.
                    grassGrid[id][x][y] = data.tileGrid[x, y] == 1 ? 1 : 0;
                    dirtGrid[id][x][y] = data.tileGrid[x, y] == 2 ? 1 : 0;
                    waterGrid[id][x][y] = data.tileGrid[x, y] == 3 ? 1 : 0;
                    
                    int tileId = data.data.grassTileId;
                    
                    if (dirtGrid[id][x][y] == 1) tileId = this.data.forest.data.dirtTileId;
                    else if (waterGrid[id][x][y] == 1) tileId = this.data.forest.data.waterTileId;
                        
                    // The collider variant comes from data.colliderTiles, the plain one from
                    // data.tiles.
                    TileBase tb = data.colliderGrid[x, y] ? getTileCollider(tileId) : getTile(tileId);
                        
                    baseMap.SetTile(new Vector3Int(x, y, 0), tb);
                }
            }
        }

        // Both lists are emptied and then refilled in the order of the saved props. The
        // GameObjects that were listed are not destroyed here.
        props[id].Clear();
        
        objects[id].Clear();

        for (int i = 0; i < data.props.Length; i++)
        {
            // Only the first space-separated word of the saved type picks a pool. A null result
            // means no category keyword matched, and the prop is rebuilt as a custom object.
            ObjectPool op = getPoolOfType(data.props[i].type.Split(" ")[0]);

            if (op == null)
            {
                // A custom prop always starts from PipelineRequester's customPrefab. Its
                // appearance then comes from the saved customSpriteId.
                var obj = UnityEngine.Object.Instantiate(PipelineRequester.Instance.customPrefab);
                
                obj.transform.position = new Vector3(data.props[i].loc.Item1, data.props[i].loc.Item2);

                (float, float, int) loc = (obj.transform.position.x, obj.transform.position.y, 0);
                // The record stores the new object's clean name rather than the saved type string,
                // so later lookups by name use the prefab's name.
                string type = obj.GetCleanName();
                string customSpriteId = data.props[i].customSpriteId;

                props[id].Add(new PropData()
                {
                    loc = loc,
                    type = type,
                    customSpriteId = customSpriteId
                });
                
                objects[id].Add(obj);
                
                obj.SetActive(true);

                var rend = obj.GetComponent<SpriteRenderer>();
                
                if (!rend)
                {
                    rend = obj.GetComponentInChildren<SpriteRenderer>();
                }

                if (!string.IsNullOrEmpty(data.props[i].customSpriteId))
                {
                    // The sprite arrives through GetSpriteData's callback. The first
                    // ConstantVars.B64_COUNT characters are dropped before Base64 decoding, and
                    // Texture2D.LoadImage then fills the texture from the decoded bytes.
                    AIDB.Instance.GetSpriteData(data.props[i].customSpriteId, (spriteData) =>
                    {
                        if (rend)
                        {
                            string imageData = spriteData.data;

                            imageData = imageData.Substring(ConstantVars.B64_COUNT);
                            
                            byte[] imageBytes = Convert.FromBase64String(imageData);

                            Texture2D tex = new Texture2D(spriteData.width, spriteData.height);

                            tex.LoadImage(imageBytes);

                            rend.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height),
                                new Vector2(0.5f, 0.5f));
                        }
                    });
                }
                
                // Sorting order is set right away from the saved value, independent of when the
                // sprite callback runs.
                rend.sortingOrder = data.props[i].layerVal;

                var coll = obj.GetComponent<Collider2D>();

                // Only solid colliders are switched by the saved addCollider flag. Trigger
                // colliders keep their current enabled state.
                if (coll && !coll.isTrigger)
                {
                    coll.enabled = data.props[i].addCollider;
                }

                var colliderData = ColliderDB.Instance.GetCollider(data.props[i].customSpriteId);

                if (colliderData != null)
                {
                    ApplyCollider(obj, colliderData);
                }
            }
            else
            {
                // The full saved type string, not just its first word, picks the prefab within the
                // chosen pool.
                var obj = op.getObjectOfType(data.props[i].type);
                
                obj.obj.transform.position = new Vector3(data.props[i].loc.Item1, data.props[i].loc.Item2);
            
                props[id].Add(new PropData()
                {
                    loc = (obj.obj.transform.position.x, obj.obj.transform.position.y, 0),
                    type = obj.obj.GetCleanName(),
                    customSpriteId = data.props[i].customSpriteId
                });

                objects[id].Add(obj.obj);
                
                obj.obj.SetActive(true);
                
                // Pooled objects cache their renderer. When the cache is empty, it is filled from
                // the first SpriteRenderer in the hierarchy.
                if (!obj.rend)
                {
                    obj.rend = obj.obj.GetComponentInChildren<SpriteRenderer>();
                }
                
                if (!string.IsNullOrEmpty(data.props[i].customSpriteId))
                {
                    AIDB.Instance.GetSpriteData(data.props[i].customSpriteId, (spriteData) =>
                    {
                        if (obj.rend)
                        {
                            string imageData = spriteData.data;

                            imageData = imageData.Substring(ConstantVars.B64_COUNT);
                            
                            byte[] imageBytes = Convert.FromBase64String(imageData);

                            // The texture starts at the current sprite's size. LoadImage then
                            // replaces both its size and its pixels with the decoded image.
                            Texture2D tex = new Texture2D(obj.rend.sprite.texture.width, obj.rend.sprite.texture.height);

                            tex.LoadImage(imageBytes);

                            obj.rend.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height),
                                new Vector2(0.5f, 0.5f));
                        }
                    });
                }
                
                obj.rend.sortingOrder = data.props[i].layerVal;

                var coll = obj.obj.GetComponent<Collider2D>();

                if (coll && !coll.isTrigger)
                {
                    coll.enabled = data.props[i].addCollider;
                }
                
                // The index pair for this prefab name is formatted as "Item1,Item2", which matches
                // the comma form UpdateColliderOfObjectsOfType parses.
                var objectType = PipelineRequester.Instance.GetObjectIndexes(obj.obj.GetCleanName());
                var colliderData = ColliderDB.Instance.GetCollider($"{objectType.Item1},{objectType.Item2}");

                if (colliderData != null)
                {
                    ApplyCollider(obj.obj, colliderData);
                }
            }
        }
    }

    /// <summary>
    /// Builds a new list on each call, always in this order, over the same twelve pools.
    /// </summary>
    public List<ObjectPool> getObjectPools()
    {
        return new List<ObjectPool>()
        {
            treePool,
            grassPool,
            rockPool,
            bigRocksPool,
            bushPool,
            deadTreePool,
            mashroomPool,
            grassRockPool,
            liliesPool,
            dirtRockPool,
            tallGrassPool,
            flowerPool
        };
    }

    /// <summary>
    /// Maps a saved type name to a pool by substring tests in a fixed order, so earlier tests win.
    /// For example, "deadtree" hits "dead" before "tree", "grassrock" is tested before "grass",
    /// "tallgrass" hits "tall", and "bigrock" hits "big" before "rock". Unmatched names return
    /// null.
    /// </summary>
    private ObjectPool getPoolOfType(string type)
    {
        type = type.ToLower().Trim();

        if (type.Contains("dead"))
            return deadTreePool;
        if (type.Contains("dirt"))
            return dirtRockPool;
        if (type.Contains("grassrock"))
            return grassRockPool;
        if (type.Contains("tall"))
        {
            return tallGrassPool;
        }
        else if (type.Contains("grass"))
        {
            return grassPool;
        }
        else if (type.Contains("tree"))
        {
            return treePool;
        }
        else if (type.Contains("big"))
        {
            return bigRocksPool;
        }
        else if (type.Contains("rock"))
        {
            return rockPool;
        }
        else if (type.Contains("dead"))
        {
            return deadTreePool;
        }
        else if (type.Contains("mashroom"))
        {
            return mashroomPool;
        }
        else if (type.Contains("lilies"))
        {
            return liliesPool;
        }
        else if (type.Contains("flower"))
        {
            return flowerPool;
        }
        else if (type.Contains("bush"))
        {
            return bushPool;
        }
        else
            return null;
    }
    
    /// <summary>
    /// Loads the default tile settings, initialises every pool, registers the chunk table,
    /// generates chunk "0,0" at the origin, builds its collider grid and moves the local player to
    /// a random dry cell with no prop.
    /// </summary>
    public void Init()
    {
        // The cast throws if the resource at "Forest/DefaultTileData" is not a TilePlacementData.
        // If it is missing, data is null and the next line throws.
        data = (TilePlacementData)Resources.Load("Forest/DefaultTileData");

        treePool.init(data.treePool);
        grassPool.init(data.grassPool);
        rockPool.init(data.rockPool);
        bigRocksPool.init(data.bigRocksPool);
        bushPool.init(data.bushPool);
        deadTreePool.init(data.deadTreePool);
        mashroomPool.init(data.mashroomPool);
        grassRockPool.init(data.grassRockPool);
        liliesPool.init(data.liliesPool);
        dirtRockPool.init(data.dirtRockPool);
        tallGrassPool.init(data.tallGrassPool);
        flowerPool.init(data.flowerPool);

        // With i and j each running from -50 to 49, this registers 10,000 chunks whose starts are
        // their indices times the forest size.
        for (int i = -50; i < 50; i++)
        {
            for (int j = -50; j < 50; j++)
            {
                _maps.Add(new MapGrid()
                {
                    mapId = i + "," + j,
                    startX = i * data.forest.Size,
                    startY = j * data.forest.Size,
                    i = i,
                    j = j,
                });
                // Keeps any existing status when Init runs again.
                if(!mapStatus.ContainsKey(i + "," + j))
                    mapStatus.Add(i + "," + j, false);
            }
        }

        maxY = data.forest.Size * 100;

        // Chunk "0,0" starts at cell (0,0). The returned occupied cells are kept in cProps for
        // getRandomPosition.
        cProps = GenerateMap(0, 0, 0, 0);
        
        int randomX = Random.Range(0, data.forest.Size);
        int randomY = Random.Range(0, data.forest.Size);

        // Rejection sampling: the loop redraws until Utils.ObjectExistsIn finds no prop record at
        // the cell and the cell is not water.
        while (Utils.ObjectExistsIn(props["0,0"], randomX, randomY) ||
               waterGrid["0,0"][randomX][randomY] == 1)
        {
            randomX = Random.Range(0, data.forest.Size);
            randomY = Random.Range(0, data.forest.Size);
        }

        // The spawn point is a cell corner in world units, with no random offset added.
        float posX = randomX * ConstantVars.TILE_SIZE;
        float posY = randomY * ConstantVars.TILE_SIZE;

        // Built only after generation has finished, so the collider flags reflect the final lakes
        // and ponds.
        colliderGrid.Add("0,0", new bool [ForestSize, ForestSize]);

        for (int x = 0; x < ForestSize; x++)
        {
            for (int y = 0; y < ForestSize; y++)
            {
                // Water cells, which hold code 3, get colliders and all others do not.
                colliderGrid["0,0"][x, y] = baseGrid["0,0"][x, y] == 3;
            }
        }
        
        // Only a running Mirror client with a local player is moved.
        if(NetworkClient.localPlayer)
            NetworkClient.localPlayer.gameObject.transform.position = new Vector3(posX, posY);
    }
    
    /// <summary>
    /// Returns the chunk start plus half of RealForestSize on each axis. A null chunk gives the
    /// zero vector.
    /// </summary>
    private Vector3 getCenter(MapGrid map)
    {
        if (map == null)
        {
            return Vector3.zero;
        }

        centerChecker.x = map.startX + (RealForestSize / 2);
        centerChecker.y = map.startY + (RealForestSize / 2);

        return centerChecker;
    }

    /// <summary>
    /// Makes sure the chunks around position (x, y) exist. It generates every chunk within 2 units
    /// of the point, finds the generated chunk containing it, and when the point lies within 2
    /// units of that chunk's edge, generates the neighbour across that edge.
    /// </summary>
    public void MoveMap(int x, int y)
    {
        // int.MinValue means no neighbour has been chosen yet.
        int newStartX = int.MinValue;
        int newStartY = int.MinValue;

        int countOfMaps = 0;

        List<MapGrid> nearMaps = new List<MapGrid>();

        for (int i = 0; i < _maps.Count; i++)
        {
            int mapX = _maps[i].i * ForestSize;
            int mapY = _maps[i].j * ForestSize;

            int mapEndX = mapX + ForestSize;
            int mapEndY = mapY + ForestSize;

            // A 2-unit margin lets a point near a border select both chunks. For example, with
            // ForestSize 50, x = 49 falls in chunk 0's [-2, 52) and in chunk 1's [48, 102).
            if (x >= mapX - 2 && x < mapEndX + 2 && y >= mapY - 2 && y < mapEndY + 2)
            {
                nearMaps.Add(_maps[i]);
                
                countOfMaps++;
            }
        }

        for (int i = 0; i < nearMaps.Count; i++)
        {
            // GenerateMap only reactivates chunks that already exist, so repeating this each move
            // costs a scan rather than a rebuild.
            GenerateMap(nearMaps[i].startX, nearMaps[i].startY, nearMaps[i].i, nearMaps[i].j);
        }
        
        List<MapGrid> generatedMapsGrid = new List<MapGrid>();
        
        for (int i = 0; i < generatedMaps.Count; i++)
        {
            string mapId = generatedMaps[i];

            for (int j = 0; j < _maps.Count; j++)
            {
                if (_maps[j].mapId == mapId)
                {
                    generatedMapsGrid.Add(_maps[j]);
                    
                    break;
                }
            }
        }

        // Start positions are reset from the indices, in cell units, before the containment test.
        for (int i = 0; i < generatedMapsGrid.Count; i++)
        {
            generatedMapsGrid[i].startX = generatedMapsGrid[i].i * data.forest.Size;
            generatedMapsGrid[i].startY = generatedMapsGrid[i].j * data.forest.Size;
        }
        
        MapGrid currentMap = null;

        for (int i = 0; i < generatedMapsGrid.Count; i++)
        {
            // Containment uses RealForestSize as the extent from the cell-unit start.
            if (x >= generatedMapsGrid[i].startX && x < generatedMapsGrid[i].startX + RealForestSize &&
                y >= generatedMapsGrid[i].startY && y < generatedMapsGrid[i].startY + RealForestSize)
            {
                currentMap = generatedMapsGrid[i];
                
                break;
            }
        }
        
        // If no generated chunk contains the point, the code searches the full table with
        // RealForestSize spacing and generates the first match.
        if (currentMap == null)
        {
            for (int i = 0; i < _maps.Count; i++)
            {
                int mapX = _maps[i].i * RealForestSize;
                int mapY = _maps[i].j * RealForestSize;

                int mapEndX = mapX + RealForestSize;
                int mapEndY = mapY + RealForestSize;

                if (x >= mapX && x < mapEndX && y >= mapY && y < mapEndY)
                {
                    int mapI = _maps[i].i;
                    int mapJ = _maps[i].j;

                    newStartX = _maps[i].startX;
                    newStartY = _maps[i].startY;
                    
                    GenerateMap(newStartX, newStartY, mapI, mapJ);
                    
                    break;
                }
            }
        }
        else
        {
            // Edges are tested in a fixed order: left, right, bottom, top. Only the first matching
            // edge is handled, so a corner point expands in just one direction per call. For
            // example, x = startX + 1 in chunk i = 0 selects the chunk starting at -Size.
            if (x <= currentMap.startX + 2)
            {
                newStartX = currentMap.i * data.forest.Size - data.forest.Size;
                newStartY = currentMap.j * ForestSize;
            }
            else if (x >= currentMap.startX + RealForestSize - 2)
            {
                newStartX = currentMap.i * data.forest.Size + data.forest.Size;
                newStartY = currentMap.j * ForestSize;
            }
            else if (y <= currentMap.startY + 2)
            {
                newStartX = currentMap.i * data.forest.Size;
                newStartY = currentMap.j * ForestSize - data.forest.Size;
            }
            else if (y >= currentMap.startY + RealForestSize - 2)
            {
                newStartX = currentMap.i * data.forest.Size;
                newStartY = currentMap.j * ForestSize + data.forest.Size;
            }  
            
            // A neighbour is generated only if both starts were set and some table entry has
            // exactly that start.
            if (newStartX != int.MinValue && newStartY != int.MinValue)
            {
                for (int i = 0; i < _maps.Count; i++)
                {
                    if (_maps[i].startX == newStartX && _maps[i].startY == newStartY)
                    {
                        int mapI = _maps[i].i;
                        int mapJ = _maps[i].j;

                        newStartX = _maps[i].startX;
                        newStartY = _maps[i].startY;
                    
                        GenerateMap(newStartX, newStartY, mapI, mapJ);
                        
                        return;
                    }
                } 
            }
        }
    }

    /// <summary>
    /// Same value as the maxY property.
    /// </summary>
    public int getMaxY()
    {
        return maxY;
    }

    /// <summary>
    /// Edits the data for one cell of chunk "0,0" but not the Tilemap; MassPlaceTile pairs it with
    /// baseMap.SetTile.
    /// </summary>
    public void SetTile(int tileId, int x, int y, bool isCollider)
    {
        string id = "0,0";
        
        // Tile ids 0, 1 and 2 are stored as codes 1, 2 and 3, the codes LoadBiome reads back as
        // grass, dirt and water. The value -1 stays -1.
        baseGrid[id][x, y] = tileId == -1 ? -1 : tileId + 1;
        colliderGrid[id][x, y] = isCollider;

        if (tileId == -1)
        {
            grassGrid[id][x][y] = 0;
            dirtGrid[id][x][y] = 0;
            waterGrid[id][x][y] = 0;
        } 
        else if (tileId == 0)
        {
            grassGrid[id][x][y] = 1;
            dirtGrid[id][x][y] = 0;
            waterGrid[id][x][y] = 0;
        }  
        else if (tileId == 1)
        {
            grassGrid[id][x][y] = 0;
            dirtGrid[id][x][y] = 1;
            waterGrid[id][x][y] = 0;
        }   
        else
        {
            grassGrid[id][x][y] = 0;
            dirtGrid[id][x][y] = 0;
            waterGrid[id][x][y] = 1;
        }
    }

    /// <summary>
    /// Removes the first record and the first object whose clean name and exact float position
    /// match. The object is destroyed rather than returned to its pool.
    /// </summary>
    public void RemoveProp(string objId, float x, float y)
    {
        objId = objId.GetCleanName();
        
        string id = "0,0";
        
        for (int i = 0; i < props[id].Count; i++)
        {
            if (props[id][i].type == objId && props[id][i].loc.Item1 == x && props[id][i].loc.Item2 == y)
            {
                props[id].RemoveAt(i);
                break;
            }
        }

        for (int i = 0; i < objects[id].Count; i++)
        {
            if (objects[id][i].transform.position.x == x && objects[id][i].transform.position.y == y &&
                objects[id][i].GetCleanName() == objId)
            {
                UnityEngine.Object.Destroy(objects[id][i]);
                objects[id].RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Adds only a record. The matching GameObject is registered separately through AddProp.
    /// </summary>
    public void SetProp(string objId, float x, float y, int layer, bool addCollider, string customSpriteId)
    {
        string id = "0,0";
        
        objId = objId.GetCleanName();
        
        props[id].Add(new PropData() { loc = (x, y, 0), type = objId, layerVal = layer, addCollider = addCollider, customSpriteId = customSpriteId});
    }

    /// <summary>
    /// Registers a GameObject in chunk "0,0" without adding any record for it.
    /// </summary>
    public void AddProp(GameObject go)
    {
        objects["0,0"].Add(go);
    }

    /// <summary>
    /// Re-initialises the forest noise for this chunk's start and returns two grids. Item1 feeds
    /// SpawnBaseGrid. Item2 is a second Perlin grid made with a random float in [0.1, 100), and
    /// AddTrees uses it to decide tree cells.
    /// </summary>
    private (List<List<int>>, List<List<int>>) CreatePerlin(int startX, int startY)
    {
        data.forest.Init(startX, startY);

        List<List<int>> perlin1 = data.forest.noiseMap.getGrid();
        
        List<List<int>> perlin2 = new Perlin(data.forest.Size, data.forest.data.secondLayerNoiseVariability, Random.Range(.1f, 100f), startX, startY).getGrid();

        return (perlin1, perlin2);
    }

    /// <summary>
    /// Creates, on the first call only, a "layout" object with a Grid of TILE_SIZE cells and the
    /// tilemap prefab under it. Order 0 keeps terrain below props, which get order 1 or more.
    /// </summary>
    private void SpawnBaseLayer()
    {
        if(layersSpawned)
            return;

        GameObject layout = new GameObject("layout");
        UnityEngine.Grid grid = layout.AddComponent<UnityEngine.Grid>();
        grid.cellSize = new Vector3(ConstantVars.TILE_SIZE, ConstantVars.TILE_SIZE, ConstantVars.TILE_SIZE);
        
        layersSpawned = true;

        GameObject parent = GameObject.Instantiate(data.prefab, layout.transform);

        Tilemap tilemap = parent.GetComponent<Tilemap>();
                
        tilemap.GetComponent<TilemapRenderer>().sortingOrder = 0;
                
        tilemap.transform.position = new Vector3(0, 0, 0);

        tilemap.name = "Layer " + 0;
                
        baseMap = tilemap;
    }

    /// <summary>
    /// Appends one row per x to the empty flag grids and fills it. It relies on GenerateMap having
    /// just created those grids empty.
    /// </summary>
    private void SpawnBaseGrid(List<List<int>> perlin, int startX, int startY, string _id)
    {
        if (!baseGrid.ContainsKey(_id))
        {
            baseGrid.Add(_id, new int[ForestSize, ForestSize]);
        }
        
        for (int i = 0; i < data.forest.Size; i++)
        {
            grassGrid[_id].Add(new List<int>());
            dirtGrid[_id].Add(new List<int>());
            waterGrid[_id].Add(new List<int>());

            for (int j = 0; j < data.forest.Size; j++)
            {
                int id = perlin[i][j];

                // Both branches assign grassTileId, so every cell starts as grass whatever its
                // noise value.
                if (id is 6 or 5 or 4)
                {
                    id = data.forest.data.grassTileId;
                } 
                else
                {
                    id = data.forest.data.grassTileId;
                }

                TileBase tb = getTile(id);

                baseMap.SetTile(new Vector3Int(i + startX, j + startY, 0), tb);
                
                // Stores the raw grassTileId, unlike the 1, 2 and 3 codes the later stages write.
                baseGrid[_id][i, j] = id;

                if (id == data.forest.data.grassTileId)
                    grassGrid[_id][i].Add(1);
                else
                    grassGrid[_id][i].Add(0);
                
                if(id == data.forest.data.dirtTileId)
                    dirtGrid[_id][i].Add(1);
                else
                    dirtGrid[_id][i].Add(0);
                
                if(id == data.forest.data.waterTileId)
                    waterGrid[_id][i].Add(1);
                else
                    waterGrid[_id][i].Add(0);
            }
        }
    }

    /// <summary>
    /// With probability lakesProbability, builds a separate Perlin grid. Cells whose noise value is
    /// 4 and that are not dirt become water, getting code 3, the water flag and the collider water
    /// tile.
    /// </summary>
    private void SpawnLakes(int startX, int startY, string _id)
    {
        float cr = Random.Range(0f, 1f);
        if (cr < data.forest.data.lakesProbability)
        {
            List<List<int>> perlin = new Perlin(data.forest.Size, 5, Random.Range(16f, 21f), startX, startY).getGrid();
            
            TileBase waterTile = getTileCollider(data.forest.data.waterTileId);

            for (int i2 = 0; i2 < data.forest.Size; i2++)
            {
                for (int j2 = 0; j2 < data.forest.Size; j2++)
                {
                    if (perlin[i2][j2] == 4 && dirtGrid[_id][i2][j2] == 0)
                    {
                        waterGrid[_id][i2][j2] = 1;
                        dirtGrid[_id][i2][j2] = 0;
                        grassGrid[_id][i2][j2] = 0;

                        baseGrid[_id][i2, j2] = 3;

                        baseMap.SetTile(new Vector3Int(i2 + startX, j2 + startY, 0), waterTile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns water cells with fewer than minPondSize water neighbours, out of eight, back into
    /// grass. The counts come from a copy of the water grid, so cells cleared in this pass do not
    /// change their neighbours' counts.
    /// </summary>
    private void ClearSmallLakes(int startX, int startY, string _id)
    {
        List<List<int>> water = waterGrid[_id].ConvertAll(row => new List<int>(row));
        for (int i = 0; i < data.forest.Size; i++)
        {
            for (int j = 0; j < data.forest.Size; j++)
            {
                if (waterGrid[_id][i][j] == 1)
                {
                    int size = 0;
                    
                    // Border cells are never examined, so water on the chunk edge always stays.
                    if (i > 0 && j > 0 && i < data.forest.Size - 1 && j < data.forest.Size - 1)
                    {
                        if (water[i - 1][j] == 1)
                        {
                            size++;
                        }

                        if (water[i + 1][j] == 1)
                        {
                            size++;
                        }
                        
                        if (water[i][j - 1] == 1)
                        {
                            size++;
                        }
                        
                        if (water[i][j + 1] == 1)
                        {
                            size++;
                        }
                        
                        if (water[i - 1][j - 1] == 1)
                        {
                            size++;
                        }

                        if (water[i + 1][j + 1] == 1)
                        {
                            size++;
                        }
                        
                        if (water[i - 1][j + 1] == 1)
                        {
                            size++;
                        }
                        
                        if (water[i + 1][j - 1] == 1)
                        {
                            size++;
                        }

                        // For example, with minPondSize 3, a water cell with only two water
                        // neighbours becomes grass (code 1).
                        if (size < data.forest.data.minPondSize)
                        {
                            grassGrid[_id][i][j] = 1;
                            dirtGrid[_id][i][j] = 0;
                            waterGrid[_id][i][j] = 0;

                            TileBase grassTile = getTile(data.forest.data.grassTileId);

                            baseGrid[_id][i, j] = 1;
                            
                            baseMap.SetTile(new Vector3Int(i + startX, j + startY, 0), grassTile);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Digs two dirt paths across the chunk with PathFind A*, where water cells weigh 0 and all
    /// others 1. Each path cell and its four orthogonal neighbours become dirt, giving a path three
    /// cells wide.
    /// </summary>
    private void SpawnPaths(int startX, int startY, string _id)
    {
        float[,] map = new float[data.forest.Size, data.forest.Size];

        for (int i = 0; i < data.forest.Size; i++)
        {
            for (int j = 0; j < data.forest.Size; j++)
            {
                map[i, j] = waterGrid[_id][i][j] == 1 ? 0 : 1;
            }
        }

        PathFind.Grid grid = new PathFind.Grid(data.forest.Size, data.forest.Size, map);

        // Pass 0 runs from (random x, 0) to (random x, Size - 1), from the bottom edge to the top,
        // because Random.Range(0, 1) on ints always returns 0. Pass 1 runs from (0 to 4, random y)
        // to (Size - 1, random y).
        for (int i = 0; i < 2; i++)
        {
            List<Point> path = new List<Point>();

            // Up to 100 endpoint pairs are tried until one gives a non-empty path. If none do,
            // that path is skipped.
            for (int tries = 0; path.Count <= 0 && tries < 100; tries++)
            {
                int x1 = 0, x2 = 0, y1, y2;

                if (i == 0)
                {
                    x1 = Random.Range(0, data.forest.Size);
                    x2 = Random.Range(0, 1);

                    y1 = Random.Range(0, data.forest.Size);
                    y2 = Random.Range(data.forest.Size - 1, data.forest.Size);
                }
                else
                {
                    x1 = Random.Range(0, 5);
                    x2 = Random.Range(0, data.forest.Size);

                    y1 = Random.Range(data.forest.Size - 1, data.forest.Size);
                    y2 = Random.Range(0, data.forest.Size);
                }

                Point p1 = new Point(x1, x2);
                Point p2 = new Point(y1, y2);

                path = Pathfinding.FindPath(grid, p1, p2);
            }

            TileBase tb = getTile(1);

            for (int j = 0; j < path.Count; j++)
            {
                // Neighbours outside the chunk throw at the first list or array access, before any
                // grid or tile is written, and are skipped. The try blocks below handle the other
                // four cells the same way.
                try
                {
                    grassGrid[_id][path[j].x][path[j].y] = 0;
                    dirtGrid[_id][path[j].x][path[j].y] = 1;
                    baseGrid[_id][path[j].x, path[j].y] = 2;

                    baseMap.SetTile(new Vector3Int(startX + path[j].x, startY + path[j].y, 0), tb);
                }
                catch (Exception ignored)
                {
                }

                try
                {
                    grassGrid[_id][path[j].x + 1][path[j].y] = 0;
                    dirtGrid[_id][path[j].x + 1][path[j].y] = 1;
                    baseGrid[_id][path[j].x + 1, path[j].y] = 2;

                    baseMap.SetTile(new Vector3Int(startX + path[j].x + 1, startY + path[j].y, 0), tb);
                }
                catch (Exception ignored)
                {
                }

                try
                {
                    grassGrid[_id][path[j].x - 1][path[j].y] = 0;
                    dirtGrid[_id][path[j].x - 1][path[j].y] = 1;
                    baseGrid[_id][path[j].x - 1, path[j].y] = 2;

                    baseMap.SetTile(new Vector3Int(startX + path[j].x - 1, startY + path[j].y, 0), tb);
                }
                catch (Exception ignored)
                {
                }
                
                try
                {
                    grassGrid[_id][path[j].x][path[j].y + 1] = 0;
                    dirtGrid[_id][path[j].x][path[j].y + 1] = 1;
                    baseGrid[_id][path[j].x, path[j].y + 1] = 2;

                    baseMap.SetTile(new Vector3Int(startX + path[j].x, startY + path[j].y + 1, 0), tb);
                }
                catch (Exception ignored)
                {
                }

                try
                {
                    grassGrid[_id][path[j].x][path[j].y - 1] = 0;
                    dirtGrid[_id][path[j].x][path[j].y - 1] = 1;
                    baseGrid[_id][path[j].x, path[j].y - 1] = 2;

                    baseMap.SetTile(new Vector3Int(startX + path[j].x, startY + path[j].y - 1, 0), tb);
                }
                catch (Exception ignored)
                {
                }
            }
        }
    }

    /// <summary>
    /// Around each interior water cell, each dry orthogonal neighbour not yet taken gets a bush 35%
    /// of the time (rand &lt; 0.35), tall grass 15% of the time (0.35 &lt;= rand &lt; 0.5), and
    /// nothing otherwise. The cells are added to the chunk-local occupied list.
    /// </summary>
    private List<Vector3Int> AddPropsAroundLakes(List<Vector3Int> props, int startX, int startY, string _id)
    {
        for (int i = 0; i < data.forest.Size; i++)
        {
            for (int j = 0; j < data.forest.Size; j++)
            {
                if (waterGrid[_id][i][j] == 1)
                {
                    if (i > 0 && j > 0 && i < data.forest.Size - 1 && j < data.forest.Size - 1)
                    {
                        if (waterGrid[_id][i - 1][j] == 0 && !props.Contains(new Vector3Int(i - 1, j, 0))) // r1
                        {
                            float rand = Random.Range(0f, 1f);

                            if (rand < .35f)
                            {
                                spawnObject("bush", _id, (i - 1), j, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i - 1, j, 0));
                            } else if (rand < 0.5f)
                            {
                                spawnObject("tallGrass", _id, (i - 1), j, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i - 1, j, 0));
                            }
                        }

                        if (waterGrid[_id][i + 1][j] == 0 && !props.Contains(new Vector3Int(i + 1, j, 0))) // r2
                        {
                            float rand = Random.Range(0f, 1f);

                            if (rand < .35f)
                            {
                                spawnObject("bush", _id, (i + 1), j, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i + 1, j, 0));
                            } else if (rand < 0.5f)
                            {
                                spawnObject("tallGrass", _id, (i + 1), j, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i + 1, j, 0));
                            }
                        }

                        if (waterGrid[_id][i][j - 1] == 0 && !props.Contains(new Vector3Int(i, j - 1, 0))) // r3
                        {
                            float rand = Random.Range(0f, 1f);

                            if (rand < .35f)
                            {
                                spawnObject("bush", _id, i, j - 1, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i, j - 1, 0));
                            } else if (rand < 0.5f)
                            {
                                spawnObject("tallGrass", _id, i, j - 1, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i, j - 1, 0));
                            }
                        }

                        if (waterGrid[_id][i][j + 1] == 0 && !props.Contains(new Vector3Int(i, j + 1, 0))) // r4
                        {
                            float rand = Random.Range(0f, 1f);

                            if (rand < .35f)
                            {
                                spawnObject("bush", _id, i, j + 1, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i, j + 1, 0));
                            } else if (rand < 0.5f)
                            {
                                spawnObject("tallGrass", _id, i, j + 1, startX, startY, true,
                                    false);
                                props.Add(new Vector3Int(i, j + 1, 0));
                            }
                        }
                    }
                }
            }
        }

        return props;
    }

    /// <summary>
    /// Picks tree cells on free grass using generalProp_Probability and the second noise grid, then
    /// thins trees closer than minTreeDistance, grows optional clumps and finally spawns them all.
    /// Returns the updated occupied list and the tree cells.
    /// </summary>
    private (List<Vector3Int>, List<Vector3Int>) AddTrees(int startX, int startY, string _id,
        List<Vector3Int> props, List<List<int>> tPerlin)
    {
        List<Vector3Int> trees = new List<Vector3Int>();
        
        for (int i = 0; i < data.forest.Size; i++)
        {
            for (int j = 0; j < data.forest.Size; j++)
            {
                if (waterGrid[_id][i][j] == 1 || dirtGrid[_id][i][j] == 1)
                    continue;

                if (grassGrid[_id][i][j] == 0)
                    continue;

                Vector3Int v = new Vector3Int(i, j, 0);

                if (props.Contains(v) || trees.Contains(v))
                    continue;

                int cellId = tPerlin[i][j];
                
                float ra = Random.Range(0f, 1f);

                if (ra < data.forest.data.generalProp_Probability)
                {
                    if (data.forest.noiseIdIsTree(cellId))
                    {
                        trees.Add(v);
                        props.Add(v);
                    }
                }
            }
        }

        // Pairwise thinning keeps the earlier tree and drops any later one that is too close. When
        // an element is removed, j steps back to re-read the shifted slot and i steps back if it
        // shifted below i. For example, with [A, B, C] and B near A, B is dropped and j returns to
        // read C.
        for (int i = 0; i < trees.Count; i++)
        {
            Vector3Int t = trees[i];

            for (int j = 0; j < trees.Count; j++)
            {
                if (i == j)
                    continue;

                Vector3Int t1 = trees[j];

                float distance = Vector3Int.Distance(t, t1);

                if (distance < data.forest.data.minTreeDistance)
                {
                    props.Remove(t1);
                    trees.Remove(t1);

                    if (j < i)
                        i--;
                    j--;
                }
            }
        }

        for (int i = 0; i < trees.Count; i++)
        {
            // Random.Range with ints excludes the upper bound, so a clump makes 5 to 9 placement
            // attempts.
            int size = Random.Range(5, 10);

            Vector3Int t = trees[i];

            float rand = Random.Range(0f, 1f);

            // The loop reads trees.Count on each pass, so trees added by a clump are visited later
            // and can grow clumps of their own. Clump trees skip the minimum distance rule.
            if (rand < data.forest.data.treeClumbsProbability)
            {
                for (int j = 0; j < size; j++)
                {
                    int rand_x = Random.Range(-1, 2), rand_y = Random.Range(-1, 2);

                    if (rand_x == 0 && rand_y == 0)
                        continue;

                    int x2 = t.x + rand_x, y2 = t.y + rand_y;

                    if (!(x2 >= 0 && x2 < data.forest.Size && y2 >= 0 && y2 < data.forest.Size))
                        continue;

                    if (waterGrid[_id][x2][y2] == 1 || dirtGrid[_id][x2][y2] == 1)
                        continue;

                    if (grassGrid[_id][x2][y2] == 0)
                        continue;

                    Vector3Int v = new Vector3Int(x2, y2);

                    if (props.Contains(v) || trees.Contains(v))
                        continue;

                    int cellId = tPerlin[x2][y2];

                    if (data.forest.noiseIdIsTree(cellId))
                    {
                        trees.Add(v);
                        props.Add(v);
                    }
                }
            }
        }

        for (int i = 0; i < trees.Count; i++)
        {
            // Trees are depth-sorted rather than lower-layer, and spawnObject records them with
            // addCollider set.
            spawnObject("tree", _id, trees[i].x, trees[i].y, startX, startY, true, false);
        }

        return (props, trees);
    }

    /// <summary>
    /// On each dry cell not yet taken, with probability flowers_grass_Probability, places a flower
    /// (with probability flowers_Probability) or grass. Both go on sorting layer 1, under
    /// depth-sorted props.
    /// </summary>
    private List<Vector3Int> SpawnFlowerAndGrass(int startX, int startY, string _id, List<Vector3Int> props)
    {
        for (int i = 0; i < data.forest.Size; i++)
        {
            for (int j = 0; j < data.forest.Size; j++)
            {
                if (waterGrid[_id][i][j] == 1 || dirtGrid[_id][i][j] == 1)
                    continue;

                if (Utils.ObjectExistsIn(props, i, j))
                    continue;

                float rand = Random.Range(0f, 1f);

                if (rand < data.forest.data.flowers_grass_Probability)
                {
                    Vector3Int v = new Vector3Int(i, j, 0);

                    float rand2 = Random.Range(0f, 1f);

                    if (rand2 < data.forest.data.flowers_Probability)
                    {
                        spawnObject("flower", _id, i, j, startX, startY, true,
                            true);

                        props.Add(v);
                    }
                    else
                    {
                        spawnObject("grass", _id, i, j, startX, startY, true,
                            true);

                        props.Add(v);
                    }
                }
            }
        }

        return props;
    }

    /// <summary>
    /// Grows small bush clusters next to trees. It does nothing when there are no trees.
    /// </summary>
    private List<Vector3Int> SpawnBushes(List<Vector3Int> props, List<Vector3Int> trees, int startX, int startY, string _id)
    {
        if (trees.Count == 0)
            return props;

        for (int i = 0; i < data.forest.Size; i++)
        {
            for (int j = 0; j < data.forest.Size; j++)
            {
                if (waterGrid[_id][i][j] == 1 || dirtGrid[_id][i][j] == 1)
                    continue;
                
                if(Utils.ObjectExistsIn(props, i, j))
                    continue;
                
                float rand = Random.Range(0f, 1f);

                Vector3Int closestTree = trees[0];

                for (int j2 = 1; j2 < trees.Count; j2++)
                {
                    if (Vector3Int.Distance(new Vector3Int(i, j), trees[j2]) <
                        Vector3Int.Distance(new Vector3Int(i, j), closestTree))
                    {
                        closestTree = trees[j2];
                    }
                }

                // A distance of 1.5 or less covers all eight neighbours of the nearest tree (a
                // diagonal is about 1.41) but nothing two cells away.
                if (Vector3Int.Distance(new Vector3Int(i, j), closestTree) <= 1.5f)
                {
                    if (rand < data.forest.data.bushes_Probability)
                    {
                        // i'll spawn a cluster
                        
                        List<Vector3Int> points = new List<Vector3Int>();
                    
                        points.Add(new Vector3Int(i, j));

                        // A random walk of five steps from the seed, so a cluster has at most six
                        // points. Steps leaving the chunk are dropped, and the same point can
                        // appear twice.
                        for (int i2 = 0; i2 < 5; i2++)
                        {
                            Vector3Int cp = points[Random.Range(0, points.Count)];

                            int rand1 = Random.Range(0, 4);

                            if (rand1 == 0)
                            {
                                if (cp.x+1 < data.forest.Size)
                                    points.Add(new Vector3Int(cp.x+1, cp.y, 0));
                            }
                            else if (rand1 == 1)
                            {
                                if (cp.x - 1 >= 0)
                                    points.Add(new Vector3Int(cp.x-1, cp.y, 0));
                            }
                            else if (rand1 == 2)
                            {
                                if (cp.y + 1 < data.forest.Size)
                                    points.Add(new Vector3Int(cp.x, cp.y+1, 0));
                            }
                            else if (rand1 == 3)
                            {
                                if (cp.y - 1 >= 0)
                                    points.Add(new Vector3Int(cp.x, cp.y-1, 0));
                            }
                        }

                        // The whole cluster is rejected if any of its points is already occupied.
                        // Water points are skipped one by one afterwards.
                        bool good = true;

                        for (int q = 0; q < points.Count; q++)
                        {
                            if (Utils.ObjectExistsIn(props, points[q].x, points[q].y))
                            {
                                good = false;
                                break;
                            }
                        }

                        if (good)
                        {
                            for (int q = 0; q < points.Count; q++)
                            {
                                try
                                {
                                    if(waterGrid[_id][points[q].x][points[q].y] == 1)
                                        continue;
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                                
                                try
                                {
                                    spawnObject("bush", _id, points[q].x, points[q].y, startX, startY,
                                        true, false);

                                    props.Add(points[q]);
                                }
                                catch (Exception e)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        return props;
    }

    /// <summary>
    /// For each tree chosen with propsAroundTrees_Probability, gathers its free neighbour cells
    /// into a group. Groups whose centres sit too close together are dropped, and the rest are
    /// filled with props from objectsAroundTrees. Cells filled here are not added to the returned
    /// list.
    /// </summary>
    private List<Vector3Int> SpawnPropsAroundTrees(List<Vector3Int> props, List<Vector3Int> trees, int startX,
        int startY, string _id)
    {
        // get groups

        List<List<Vector3Int>> groups = new List<List<Vector3Int>>(); 

        for (int i = 0; i < trees.Count; i++)
        {
            float rand = Random.Range(0f, 1f);

            if (rand < data.forest.data.propsAroundTrees_Probability)
            {
                int x = trees[i].x, y = trees[i].y;

                List<Vector3Int> s = new List<Vector3Int>();

                // Seven of the eight neighbours: every one except (x + 1, y).
                s.Add(new Vector3Int(x - 1, y, 0));
                s.Add(new Vector3Int(x, y - 1, 0));
                s.Add(new Vector3Int(x, y + 1, 0));
                s.Add(new Vector3Int(x - 1, y - 1, 0));
                s.Add(new Vector3Int(x + 1, y + 1, 0));
                s.Add(new Vector3Int(x - 1, y + 1, 0));
                s.Add(new Vector3Int(x + 1, y - 1, 0));

                for (int j = 0; j < s.Count; j++)
                {
                    try
                    {
                        // Cells at index 50 or higher are removed. Negative indices throw in the
                        // grid lookup and are removed by the catch.
                        if (s[j].x >= 50 || s[j].y >= 50)
                            s.RemoveAt(j--);
                        else if (waterGrid[_id][s[j].x][s[j].y] == 1 || dirtGrid[_id][s[j].x][s[j].y] == 1 ||
                            (trees[i].x == s[j].x && trees[i].y == s[j].y))
                            s.RemoveAt(j--);
                        else if (props.Contains(s[j]))
                            s.RemoveAt(j--);
                    }
                    catch (Exception ignored)
                    {
                        try
                        {
                            s.RemoveAt(j--);
                        }
                        catch (Exception ignored_)
                        {
                        }
                    }
                }

                // A tree with no free cell around it gives no group
                if (s.Count > 0)
                    groups.Add(s);
            }
        }

        Dictionary<int, Vector3Int> centerPoints = new Dictionary<int, Vector3Int>();
        
        for (int i = 0; i < groups.Count; i++)
        {
            List<Vector3Int> points = groups[i];

            Vector3Int total = new Vector3Int(0, 0, 0);

            for (int j = 0; j < points.Count; j++)
            {
                total.x += points[j].x;
                total.y += points[j].y;

            }

            // Integer division truncates the centre. For example, cells (4,5), (5,4) and (5,6)
            // total (14,15) and give a centre of (4,5).
            total.x /= points.Count;
            total.y /= points.Count;
            
            centerPoints.Add(i, total);
        }

        List<List<Vector3Int>> finalGroups = new List<List<Vector3Int>>();

        // Greedy pass: a group is kept only if its centre differs by at least 3 on x or y from
        // every group already kept.
        for (int i = 0; i < groups.Count; i++)
        {
            List<Vector3Int> points = groups[i];

            bool ok = true;
            
            for (int j = 0; j < finalGroups.Count; j++)
            {
                Vector3Int p1 = centerPoints[i];
                Vector3Int p2 = centerPoints[groups.IndexOf(finalGroups[j])];

                if (Mathf.Abs(p1.x - p2.x) < 3 && Mathf.Abs(p1.y - p2.y) < 3)
                {
                    ok = false;
                    
                    break;
                }
            }

            if (ok)
                finalGroups.Add(points);
        }

        for (int i = 0; i < finalGroups.Count; i++)
        {
            List<Vector3Int> group = finalGroups[i];

            // One roll per group, so either every cell in the group gets a prop or none does.
            float rand = Random.Range(0f, 1f);

            List<string> spawnedTypes = new List<string>();
            
            for (int j = 0; j < group.Count; j++)
            {
                if (rand < data.forest.data.propsAroundTrees_Probability)
                {
                    string type = data.objectsAroundTrees[Random.Range(0, data.objectsAroundTrees.Count)];

                    // Each group keeps at most one dead tree or big rock. A second one is swapped
                    // for a bush or a mushroom, 50/50.
                    if ((spawnedTypes.Contains("dead_trees") || spawnedTypes.Contains("big_rocks")) &&
                        (type == "dead_trees" || type == "big_rocks"))
                        type = Random.Range(0f, 1f) < 0.5f ? "bushes" : "mashrooms";

                    // Apart from mushrooms and bushes, a type already used in the group leaves the
                    // cell empty rather than placing a repeat.
                    if (spawnedTypes.Contains(type) && type != "mashrooms" && type != "bushes")
                        continue;
                    
                    spawnedTypes.Add(type);
                    
                    switch (type)
                    {
                        case "dead_trees":
                            spawnObject("deadTree", _id, group[j].x, group[j].y, startX, startY, true,
                                true);

                            break;
                        case "mashrooms":
                            spawnObject("mashroom", _id, group[j].x, group[j].y, startX, startY, true,
                                true);

                            break;
                        case "rocks":
                            spawnObject("rock", _id, group[j].x, group[j].y, startX, startY, true,
                                true);

                            break;
                        case "big_rocks":
                            spawnObject("bigRock", _id, group[j].x, group[j].y, startX, startY, true,
                                false);

                            break;
                        case "bushes":
                            spawnObject("bush", _id, group[j].x, group[j].y, startX, startY, true,
                                false);

                            break;
                        default:
                            spawnObject("bush", _id, group[j].x, group[j].y, startX, startY, true,
                                true);

                            break;
                    }
                }
            }
        }

        return props;
    }

    /// <summary>
    /// Places rocks or lilies on water cells whose four orthogonal neighbours are water, unless the
    /// four cells two steps away are also water. The occupied list is returned unchanged.
    /// </summary>
    private List<Vector3Int> SpawnPropsInLakes(List<Vector3Int> props, int startX, int startY, string _id)
    {
        for (int i = 0; i < waterGrid[_id].Count; i++)
        {
            // Both loops use the row count, which works because chunk grids are square.
            for (int j = 0; j < waterGrid[_id].Count; j++)
            {
                if (waterGrid[_id][i][j] == 1) // water
                {
                    int neighbourWater = 0;

                    if (i > 0 && waterGrid[_id][i - 1][j] == 1) neighbourWater++;

                    if (i < waterGrid[_id].Count - 1 && waterGrid[_id][i + 1][j] == 1) neighbourWater++;

                    if (j > 0 && waterGrid[_id][i][j - 1] == 1) neighbourWater++;

                    if (j < waterGrid[_id].Count - 1 && waterGrid[_id][i][j + 1] == 1) neighbourWater++;

                    if (neighbourWater == 4)
                    {
                        int neighbourWater2 = 0;
                        
                        // The two-step checks count only when i or j is greater than 2 or less
                        // than Count - 3. Cells closer to the edges therefore never meet the skip
                        // rule below.
                        if (i > 2 && waterGrid[_id][i - 2][j] == 1) neighbourWater2++;

                        if (i < waterGrid[_id].Count - 3 && waterGrid[_id][i + 2][j] == 1) neighbourWater2++;

                        if (j > 2 && waterGrid[_id][i][j - 2] == 1) neighbourWater2++;

                        if (j < waterGrid[_id].Count - 3 && waterGrid[_id][i][j + 2] == 1) neighbourWater2++;

                        if (neighbourWater2 == 4)
                            continue; 
                        
                        
                        float rand = Random.Range(0f, 1f);

                        // A single roll serves both chances. For example, with a rock chance of
                        // 0.05 and a lily chance of 0.2, rocks appear 5% of the time and lilies
                        // 15%.
                        if (rand < data.forest.data.rocksInsideLakes_Probability)
                            spawnObject("rock", _id, i, j, startX, startY, true, true);
                        else if (rand < data.forest.data.liliesInsideLakes_Probability)
                        {
                            spawnObject("lilies", _id, i, j, startX, startY, true,
                                true);
                        }
                    }
                }
            }
        }

        return props;
    }

    /// <summary>
    /// Places dirt rocks, with probability rocksInsideDirt_Probability, on dirt cells whose four
    /// orthogonal neighbours are also dirt, which includes the middle line of a three-wide path.
    /// </summary>
    private List<Vector3Int> SpawnRocksInDirt(List<Vector3Int> props, int startX, int startY, string _id)
    {
        for (int i = 0; i < dirtGrid[_id].Count; i++)
        {
            for (int j = 0; j < dirtGrid[_id].Count; j++)
            {
                if (dirtGrid[_id][i][j] == 1) // dirt
                {
                    int neighbourDirt = 0;

                    if (i > 0 && dirtGrid[_id][i - 1][j] == 1) neighbourDirt++;

                    if (i < dirtGrid[_id].Count - 1 && dirtGrid[_id][i + 1][j] == 1) neighbourDirt++;

                    if (j > 0 && dirtGrid[_id][i][j - 1] == 1) neighbourDirt++;

                    if (j < dirtGrid[_id].Count - 1 && dirtGrid[_id][i][j + 1] == 1) neighbourDirt++;

                    if (neighbourDirt == 4)
                    {
                        float rand = Random.Range(0f, 1f);

                        if (rand < data.forest.data.rocksInsideDirt_Probability)
                        {
                            int size = Random.Range(1, 10);

                            spawnObject("dirtRock", _id, i, j, startX, startY, true,
                                true);
                        }
                    }
                }
            }
        }

        return props;
    }

    /// <summary>
    /// Builds chunk (_i, _j) at cell offset (startX, startY) and returns its occupied chunk-local
    /// cells. A chunk that already exists is reactivated instead, and the call returns null.
    /// </summary>
    private List<Vector3Int> GenerateMap(int startX, int startY, int _i, int _j)
    {
        string _id = _i + "," + _j;
        
        if (generatedMaps.Contains(_id) || grassGrid.ContainsKey(_id) || dirtGrid.ContainsKey(_id) || waterGrid.ContainsKey(_id))
        {
            if (objects.ContainsKey(_id))
            {
                // The status is set inside the loop, so it changes only when the chunk has at
                // least one object.
                for (int i = 0; i < objects[_id].Count; i++)
                {
                    mapStatus[_id] = true;
                    
                    if (objects[_id][i])
                        objects[_id][i].SetActive(true);
                }
            }
            
            return null;
        }
        
        // The record list and object list must exist before any stage calls spawnObject, which
        // adds to them.
        this.props.Add(_id, new List<PropData>());
        objects[_id] = new List<GameObject>();
        
        mapStatus[_id] = true;
        
        generatedMaps.Add(_id);

        var noiseGrids = CreatePerlin(startX, startY);

        SpawnBaseLayer();

        grassGrid[_id] = new List<List<int>>();
        dirtGrid[_id] = new List<List<int>>();
        waterGrid[_id] = new List<List<int>>();

        SpawnBaseGrid(noiseGrids.Item1, startX, startY, _id);

        // Empty-map mode stops after the all-grass base layer, with no lakes, paths or props.
        if (ArgumentReader.Instance && ArgumentReader.Instance.MakeEmpty)
        {
            return new List<Vector3Int>();
        }
        
        // Order matters. Lakes come before pond cleanup, and both come before paths, so the
        // walkability map sees the final water. Lake-edge props come before trees so those cells
        // are skipped. Trees come before the bush and tree-prop stages, which need the tree list.
        SpawnLakes(startX, startY, _id);

        ClearSmallLakes(startX, startY, _id);

        SpawnPaths(startX, startY, _id);

        List<Vector3Int> props = new List<Vector3Int>();

        props = AddPropsAroundLakes(props, startX, startY, _id);

        var propsAndTrees = AddTrees(startX, startY, _id, props, noiseGrids.Item2);

        props = propsAndTrees.Item1;
        var trees = propsAndTrees.Item2;

        props = SpawnFlowerAndGrass(startX, startY, _id, props);

        props = SpawnBushes(props, trees, startX, startY, _id);

        props = SpawnPropsAroundTrees(props, trees, startX, startY, _id);

        props = SpawnPropsInLakes(props, startX, startY, _id);

        props = SpawnRocksInDirt(props, startX, startY, _id);

        return props;
    }


    /// <summary>
    /// Linear search for the first tile with this id. Returns null when none matches, which SetTile
    /// treats as clearing the cell.
    /// </summary>
    public TileBase getTile(int tileId)
    {
        for (int i = 0; i < data.tiles.Length; i++)
        {
            if (data.tiles[i].id == tileId)
                return data.tiles[i].tile;
        }

        return null;
    }

    /// <summary>
    /// Same search over the collider tile set.
    /// </summary>
    public TileBase getTileCollider(int tileId)
    {
        for (int i = 0; i < data.colliderTiles.Length; i++)
        {
            if (data.colliderTiles[i].id == tileId)
                return data.colliderTiles[i].tile;
        }

        return null;
    }

    /// <summary>
    /// Takes an object from the named pool and places it at cell (startX + x, startY + y) in world
    /// units, plus the pool's offset and an optional random jitter. It sets the sorting order and
    /// physics layer, then registers both the object and its record for chunk _id.
    /// </summary>
    private GameObject spawnObject(string prefab, string _id, int x, int y, int startX, int startY, bool addRandom, bool lowerLayer)
    {
        ObjectPool.PooledObject pooledObject = null;

        bool add = false;

        switch (prefab)
        {
            case "tree":
                pooledObject = treePool.getObject();
                // Only trees and big rocks are recorded with addCollider set, which LoadBiome
                // later uses to enable their solid colliders.
                add = true;
                break;
            case "grass":
                pooledObject = grassPool.getObject();
                break;
            case "rock":
                pooledObject = rockPool.getObject();
                break;
            case "bigRock":
                pooledObject = bigRocksPool.getObject();
                add = true;
                break;
            case "bush":
                pooledObject = bushPool.getObject();
                break;
            case "deadTree":
                pooledObject = deadTreePool.getObject();
                break;
            case "mashroom":
                pooledObject = mashroomPool.getObject();
                break;
            case "grassRock":
                pooledObject = grassRockPool.getObject();
                break;
            case "lilies":
                pooledObject = liliesPool.getObject();
                break;
            case "dirtRock":
                pooledObject = dirtRockPool.getObject();
                break;
            case "tallGrass":
                pooledObject = tallGrassPool.getObject();
                break;
            case "flower":
                pooledObject = flowerPool.getObject();
                break;
            default:
                // Unknown names are logged and return null with nothing spawned.
                Debug.Log("No such object: " + prefab);
                return null;
        }

        // Unity's float Random.Range gives a jitter between 0 and 0.2 on each axis.
        float offX = addRandom ? Random.Range(0f, 0.2f) : 0f;
        float offY = addRandom ? Random.Range(0f, 0.2f) : 0f;

        offX = offX + pooledObject.offset.x;
        offY = offY + pooledObject.offset.y;

        // For example, with TILE_SIZE 1, startX 0, x 3, a pool offset of 0 and a jitter of 0.1,
        // the object lands at x = 3.1.
        pooledObject.obj.transform.position = new Vector3((startX + x) * ConstantVars.TILE_SIZE + offX, (startY + y) * ConstantVars.TILE_SIZE + offY);
        pooledObject.obj.SetActive(true);
        
        if(!pooledObject.rend)
            pooledObject.rend = pooledObject.obj.GetComponentInChildren<SpriteRenderer>();
        
        // Lower-layer props get order 1. Others get maxY - row, so with a forest size of 50 (maxY
        // 5000), row 10 gets 4990 and row 11 gets 4989, and lower rows draw in front.
        pooledObject.rend.sortingOrder = lowerLayer ? 1 : maxY - (startY + y);

        if (!objects.ContainsKey(_id))
            objects.Add(_id, new List<GameObject>());
        
        objects[_id].Add(pooledObject.obj);
        
        props[_id].Add(new PropData()
        {
            loc = (pooledObject.obj.transform.position.x, pooledObject.obj.transform.position.y, 0),
            type = pooledObject.obj.GetCleanName(),
            layerVal = pooledObject.rend.sortingOrder,
            addCollider = add,
            customSpriteId = ""
        });
        
        // GetComponentsInChildren includes the root, so the loop below sets "Layer 1" on the whole
        // hierarchy.
        pooledObject.obj.layer = LayerMask.NameToLayer("Layer 1");
        
        Transform[] ts = pooledObject.obj.GetComponentsInChildren<Transform>();
        
        for (int j = 0; j < ts.Length; j++)
            ts[j].gameObject.layer = LayerMask.NameToLayer("Layer 1");

        return pooledObject.obj;
    }

    /// <summary>
    /// Rejection-samples a cell of chunk "0,0" that is not in cProps and not water, and returns its
    /// corner in world units.
    /// </summary>
    public Vector3 getRandomPosition()
    {
        int randomX = Random.Range(0, data.forest.Size);
        int randomY = Random.Range(0, data.forest.Size);

        Vector3Int v = new Vector3Int(randomX, randomY, 0);

        while (cProps.Contains(v) || waterGrid["0,0"][randomX][randomY] == 1)
        {
            randomX = Random.Range(0, data.forest.Size);
            randomY = Random.Range(0, data.forest.Size);

            v = new Vector3Int(randomX, randomY, 0);
        }

        float posX = randomX * ConstantVars.TILE_SIZE;
        float posY = randomY * ConstantVars.TILE_SIZE;

        return new Vector3(posX, posY, 0f);
    }
    
    /// <summary>
    /// Updates the first record matching type and exact position. The in-place assignment compiles
    /// only because PropData is a reference type.
    /// </summary>
    public void SetCustomSpriteId(string type, float x, float y, string customSpriteId)
    {
        for (int i = 0; i < props["0,0"].Count; i++)
        {
            if (props["0,0"][i].type == type && props["0,0"][i].loc.Item1 == x && props["0,0"][i].loc.Item2 == y)
            {
                props["0,0"][i].customSpriteId = customSpriteId;
                break;
            }
        }
    }
    
    /// <summary>
    /// Changes the sprite of the first object matching name and exact position. Only a
    /// SpriteRenderer on the root object is used.
    /// </summary>
    public void SetPropSprite(string name, float x, float y, Sprite sprite)
    {
        string id = "0,0";

        for (int i = 0; i < objects[id].Count; i++)
        {
            bool sameX = objects[id][i].transform.position.x == x;
            bool sameY = objects[id][i].transform.position.y == y;
            bool sameName = objects[id][i].GetCleanName() == name;

            if (sameX && sameY && sameName)
            {
                objects[id][i].GetComponent<SpriteRenderer>().sprite = sprite;
                return;
            }
        }
    }

    /// <summary>
    /// Returns the root SpriteRenderer's current sprite for the first match, or null when no object
    /// matches.
    /// </summary>
    public Sprite GetOldTexture(string name, float x, float y)
    {
        string id = "0,0";

        for (int i = 0; i < objects[id].Count; i++)
        {
            bool sameX = objects[id][i].transform.position.x == x;
            bool sameY = objects[id][i].transform.position.y == y;
            bool sameName = objects[id][i].GetCleanName() == name;

            if (sameX && sameY && sameName)
            {
                return objects[id][i].GetComponent<SpriteRenderer>().sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Fills every cell of chunk "0,0" with one tile, updating both the data and the Tilemap. The
    /// tile asset is looked up once.
    /// </summary>
    public void MassPlaceTile(int tileId, bool addCollider)
    {
        TileBase tb = addCollider ? getTileCollider(tileId) : getTile(tileId);
        
        for (int x = 0; x < ForestSize; x++)
        {
            for (int y = 0; y < ForestSize; y++)
            {
                SetTile(tileId, x, y, addCollider);

                baseMap.SetTile(new Vector3Int(x, y,0), tb);
            }
        }
    }

    /// <summary>
    /// Applies one collider box to a set of objects. An id without a comma is a custom sprite id
    /// and affects "Custom" objects that have a record with that id at their position. An "a,b" id
    /// affects objects named like the selected object at those indices.
    /// </summary>
    public void UpdateColliderOfObjectsOfType(string id, float offsetX, float offsetY, float width, float height)
    {
        bool isObject = !id.Contains(",");

        string objectId = string.Empty;
        
        if (isObject)
        {
            var data = PipelineRequester.Instance.GetSelectedObject(-1, -1);

            if (data != null)
            {
                objectId = data.obj.name;
            }
        }
        else
        {
            // int.Parse throws if either part is not an integer. Negative indices leave objectId
            // empty, so nothing changes.
            string[] spl = id.Split(",");

            int c1 = int.Parse(spl[0]);
            int c2 = int.Parse(spl[1]);

            if (c1 >= 0 && c2 >= 0)
            {
                var data = PipelineRequester.Instance.GetSelectedObject(c1, c2);

                if (data != null)
                {
                    objectId = data.obj.name;
                }
            }
        }

        // Nothing is changed unless a selected object name was found.
        if (!string.IsNullOrEmpty(objectId))
        {
            for (int i = 0; i < objects["0,0"].Count; i++)
            {
                if (!isObject)
                {
                    if (objects["0,0"][i].GetCleanName() == objectId)
                    {
                        var coll = objects["0,0"][i].GetComponent<BoxCollider2D>();

                        if (coll)
                        {
                            coll.offset = new Vector2(offsetX, offsetY);
                            coll.size = new Vector2(width, height);
                        }
                    }
                }
                else
                {
                    if (objects["0,0"][i].GetCleanName() == "Custom" && IsCustomObjectRight(objects["0,0"][i].transform.position.x, objects["0,0"][i].transform.position.y, id))
                    {
                        var coll = objects["0,0"][i].GetComponent<BoxCollider2D>();

                        if (coll)
                        {
                            coll.offset = new Vector2(offsetX, offsetY);
                            coll.size = new Vector2(width, height);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when some record in chunk "0,0" has this sprite id at exactly (x, y).
    /// </summary>
    private bool IsCustomObjectRight(float x, float y, string spriteId)
    {
        for (int i = 0; i < props["0,0"].Count; i++) 
        {
            if (props["0,0"][i].customSpriteId == spriteId && props["0,0"][i].loc.Item1 == x && props["0,0"][i].loc.Item2 == y)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Returns the sprite id of the first "Custom" record at exactly (x, y), or an empty string,
    /// which makes CheckForColliders skip that object.
    /// </summary>
    private string GetCustomSpriteId(float x, float y)
    {
        for (int i = 0; i < props["0,0"].Count; i++) 
        {
            if (props["0,0"][i].type == "Custom" && props["0,0"][i].loc.Item1 == x && props["0,0"][i].loc.Item2 == y)
            {
                return props["0,0"][i].customSpriteId;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Only a BoxCollider2D on the root object is resized. Other collider types are left as they
    /// are.
    /// </summary>
    private void ApplyCollider(GameObject targetObject, ColliderData colliderData)
    {
        BoxCollider2D coll = targetObject.GetComponent<BoxCollider2D>();
                            
        if (coll)
        {
            coll.offset = new Vector2(colliderData.offsetX, colliderData.offsetY);
            coll.size = new Vector2(colliderData.width, colliderData.height);
        }
    }
    
    /// <summary>
    /// Re-applies stored collider boxes to every object in chunk "0,0". Custom objects are keyed by
    /// the sprite id recorded at their position, and pooled objects by their "a,b" prefab indices.
    /// </summary>
    public void CheckForColliders()
    {
        for (int i = 0; i < objects["0,0"].Count; i++)
        {
            string objectId;

            if (objects["0,0"][i].GetCleanName() == "Custom")
            {
                objectId = GetCustomSpriteId(objects["0,0"][i].transform.position.x, objects["0,0"][i].transform.position.y);
            }
            else
            {
                var objData = PipelineRequester.Instance.GetObjectIndexes(objects["0,0"][i].GetCleanName());
                objectId = $"{objData.Item1},{objData.Item2}";
            }

            if (!string.IsNullOrEmpty(objectId))
            {
                var data = ColliderDB.Instance.GetCollider(objectId);

                if (data != null)
                {
                    ApplyCollider(objects["0,0"][i], data);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns true only when no record in chunk "0,0" falls in cell (mapX, mapY) and that cell's
    /// baseGrid value is 0.
    /// </summary>
    public bool XYIsFree(float x, float y, int mapX, int mapY)
    {
        bool isFree = true;
                    
        // A record's cell is its position divided by TILE_SIZE and floored. For example, with
        // TILE_SIZE 1, a record at (3.1, 4.05) lies in cell (3, 4).
        if (!props["0,0"].Exists(p => Mathf.FloorToInt(p.loc.Item1 / ConstantVars.TILE_SIZE) == mapX && Mathf.FloorToInt(p.loc.Item2 / ConstantVars.TILE_SIZE) == mapY))
        {
            isFree = false;
        }
                    
        if (isFree)
        {
            return false;
        }
                    
        // Throws IndexOutOfRangeException if mapX or mapY is outside the chunk.
        if (baseGrid["0,0"][mapX, mapY] != 0)
        {
            return false;
        }

        return true;
    }
}
