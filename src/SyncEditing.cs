/*
 * Relays map-editing actions from one player to every instance: tiles, props, AI-generated prop
 * textures, mass placement, collider updates and texture undo/redo. Each public method sends a
 * Mirror Command to the server. The server forwards it as a ClientRpc, and the matching Handle
 * method applies it to the tilemap and to the current biome's records. Only texture edits are kept
 * for undo: HandleEditAITexture pushes onto one stack, and HandleDoAction moves entries back and
 * forth between that stack and a second one. Since every instance replays the same Handle calls,
 * each keeps its own copy of the two stacks.
 */
using System.Collections.Generic;
using DungeonProcGen;
using Mirror;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Sync the editing actions across players
/// </summary>
public class SyncEditing : NetworkBehaviour
{
    [SerializeField] private Player player;

    /// <summary>
    /// Spawn a tile in the tilemap
    /// </summary>
    /// <param name="tile">The tile ID</param>
    /// <param name="x">X position in the map array</param>
    /// <param name="y">Y position in the map array</param>
    /// <param name="addCollider">True if the tile should have a collider</param>
    public void SpawnTile(int tile, int x, int y, bool addCollider)
    {
        // The caller does not change anything locally here; the edit shows up only once the
        // server's ClientRpc comes back, including on the calling client.
        CmdSpawnTile(tile, x, y, addCollider);
    }

    /// <summary>
    /// A Mirror Command runs on the server, so every edit reaches the other players through one
    /// server-side point.
    /// </summary>
    [Command]
    void CmdSpawnTile(int tile, int x, int y, bool addCollider)
    {
        // The Rpc runs on every connected client, and on a host it also runs on the host's own
        // client side.
        RpcSpawnTile(tile, x, y, addCollider);

        // When no client is running in this process, as on a dedicated server, the Rpc never
        // executes here, so the server applies the edit itself to keep its map in step.
        if (!NetworkClient.active)
        {
            HandleSpawnTile(tile, x, y, addCollider);
        }
    }

    /// <summary>
    /// Delete a tile
    /// </summary>
    /// <param name="x">X position in the map array</param>
    /// <param name="y">Y position in the map array</param>
    public void DeleteTile(int x, int y)
    {
        CmdDeleteTile(x, y);
    }

    [Command]
    void CmdDeleteTile(int x, int y)
    {
        RpcDeleteTile(x, y);

        if (!NetworkClient.active)
        {
            HandleDeleteTile(x, y);
        }
    }

    /// <summary>
    /// Spawn a prop
    /// </summary>
    /// <param name="poolIndex">Index of the pool</param>
    /// <param name="objectIndex">Index of the object in the pool</param>
    /// <param name="x">X position in the map array</param>
    /// <param name="y">Y position in the map array</param>
    /// <param name="spriteId">The sprite ID if applicable</param>
    /// <param name="addCollider">True if it should have a collider</param>
    public void SpawnProp(int poolIndex, int objectIndex, float x, float y, string spriteId, bool addCollider)
    {
        CmdSpawnProp(poolIndex, objectIndex, x, y, spriteId, addCollider);
    }

    [Command]
    void CmdSpawnProp(int poolIndex, int objectIndex, float x, float y, string spriteId, bool addCollider)
    {
        RpcSpawnProp(poolIndex, objectIndex, x, y, spriteId, addCollider);

        if (!NetworkClient.active)
        {
            HandleSpawnProp(poolIndex, objectIndex, x, y, spriteId, addCollider);
        }
    }

    /// <summary>
    /// Delete a prop
    /// </summary>
    public void DeleteProp(string name, float x, float y)
    {
        CmdDeleteProp(name, x, y);
    }

    [Command]
    void CmdDeleteProp(string name, float x, float y)
    {
        RpcDeleteProp(name, x, y);

        if (!NetworkClient.active)
        {
            HandleDeleteProp(name, x, y);
        }
    }

    /// <summary>
    /// Sync an AI edit
    /// </summary>
    public void EditAITexture(string data, string objName, string spriteId)
    {
        CmdEditAITexture(data, objName, spriteId);
    }

    [Command]
    void CmdEditAITexture(string data, string objName, string spriteId)
    {
        RpcEditAITexture(data, objName, spriteId);

        if (!NetworkClient.active)
        {
            HandleEditAITexture(data, objName, spriteId);
        }
    }

    /// <summary>
    /// Place multiple tiles
    /// </summary>
    public void MassPlaceTile(int tile, bool addCollider)
    {
        CmdMassPlaceTile(tile, addCollider);
    }

    [Command]
    void CmdMassPlaceTile(int tile, bool addCollider)
    {
        RpcMassPlaceTile(tile, addCollider);

        if (!NetworkClient.active)
        {
            HandleMassPlaceTile(tile, addCollider);
        }
    }

    /// <summary>
    /// Sync an undo or redo action
    /// </summary>
    public void DoAction(bool undo)
    {
        CmdDoAction(undo);
    }

    [Command]
    void CmdDoAction(bool undo)
    {
        RpcDoAction(undo);

        if (!NetworkClient.active)
        {
            HandleDoAction(undo);
        }
    }

    /// <summary>
    /// Sync the collider update
    /// </summary>
    /// <param name="id">The ID to be updated. e.g. "grass"</param>
    public void DoUpdateColliders(string id, float offsetX, float offsetY, float width, float height)
    {
        CmdDoUpdateColliders(id, offsetX, offsetY, width, height);
    }

    [Command]
    void CmdDoUpdateColliders(string id, float offsetX, float offsetY, float width, float height)
    {
        RpcDoUpdateColliders(id, offsetX, offsetY, width, height);

        if (!NetworkClient.active)
        {
            HandleDoUpdateColliders(id, offsetX, offsetY, width, height);
        }
    }

    /// <summary>
    /// Sync the place props action across instances
    /// </summary>
    /// <param name="poolIndex">Selected pool index</param>
    /// <param name="objectIndex">Selected object index</param>
    /// <param name="addCollider">True if it should have a collider</param>
    /// <param name="spriteId">Custom sprite ID</param>
    public void MassPlaceProp(int poolIndex, int objectIndex, bool addCollider, string spriteId)
    {
        CmdMassPlaceProp(poolIndex, objectIndex, addCollider, spriteId);
    }

    [Command]
    void CmdMassPlaceProp(int poolIndex, int objectIndex, bool addCollider, string spriteId)
    {
        RpcMassPlaceProp(poolIndex, objectIndex, addCollider, spriteId);

        if (!NetworkClient.active)
        {
            HandleMassPlaceProp(poolIndex, objectIndex, addCollider, spriteId);
        }
    }

    /// <summary>
    /// Each Rpc below only forwards to the matching Handle method, so server-only instances and
    /// clients share one code path.
    /// </summary>
    [ClientRpc]
    void RpcSpawnTile(int tile, int x, int y, bool addCollider)
    {
        HandleSpawnTile(tile, x, y, addCollider);
    }

    [ClientRpc]
    void RpcDeleteTile(int x, int y)
    {
        HandleDeleteTile(x, y);
    }

    [ClientRpc]
    void RpcSpawnProp(int poolIndex, int objectIndex, float x, float y, string spriteId, bool addCollider)
    {
        HandleSpawnProp(poolIndex, objectIndex, x, y, spriteId, addCollider);
    }

    [ClientRpc]
    void RpcDeleteProp(string name, float x, float y)
    {
        HandleDeleteProp(name, x, y);
    }

    [ClientRpc]
    void RpcEditAITexture(string data, string objName, string spriteId)
    {
        HandleEditAITexture(data, objName, spriteId);
    }

    [ClientRpc]
    void RpcMassPlaceTile(int tile, bool addCollider)
    {
        HandleMassPlaceTile(tile, addCollider);
    }

    [ClientRpc]
    void RpcDoAction(bool undo)
    {
        HandleDoAction(undo);
    }

    [ClientRpc]
    void RpcDoUpdateColliders(string id, float offsetX, float offsetY, float width, float height)
    {
        HandleDoUpdateColliders(id, offsetX, offsetY, width, height);
    }

    [ClientRpc]
    void RpcMassPlaceProp(int poolIndex, int objectIndex, bool addCollider, string spriteId)
    {
        HandleMassPlaceProp(poolIndex, objectIndex, addCollider, spriteId);
    }

    void HandleSpawnTile(int tileId, int x, int y, bool addCollider)
    {
        // Outside a forest scene the biome lookup is not needed, because the tile is taken from
        // the dungeon generator instead.
        TilePlacement biome = WorldBuilder.Instance ? (TilePlacement)WorldBuilder.Instance.CurrentBiome : null;
        // In forest scenes the tile ID and collider flag pick the tile asset. Every other biome
        // places the dungeon generator's single test tile whatever the ID is.
        TileBase tile = SceneBiomeInfo.Instance.Biome == SceneBiome.Forest
            ? (addCollider ? biome.getTileCollider(tileId) : biome.getTile(tileId))
            : DungeonMapGenerator.Instance.getTestTile;
        MouseEditor.Instance.tilemap.SetTile(new Vector3Int(x, y, 0), tile);
        MouseEditor.Instance.SetPrevTile(tile);

        // Only the forest biome keeps a record of tile IDs, so the tile's collider flag and ID are
        // stored for later use.
        if (SceneBiomeInfo.Instance.Biome == SceneBiome.Forest)
        {
            biome.SetTile(tileId, x, y, addCollider);
        }
    }

    void HandleDeleteTile(int x, int y)
    {
        // Clearing the tile also clears the previous-tile slot. In the forest record, -1 with no
        // collider marks the cell as empty.
        MouseEditor.Instance.tilemap.SetTile(new Vector3Int(x, y, 0), null);
        MouseEditor.Instance.SetPrevTile(null);

        if (SceneBiomeInfo.Instance.Biome == SceneBiome.Forest)
        {
            ((TilePlacement)WorldBuilder.Instance.CurrentBiome).SetTile(-1, x, y, false);
        }
    }

    void HandleSpawnProp(int poolIndex, int objectIndex, float x, float y, string spriteId, bool addCollider)
    {
        // The prefab is looked up by pool and object index, then copied, and the copy is placed at
        // the given world position.
        var objectToPool = PipelineRequester.Instance.GetSelectedObject(poolIndex, objectIndex);
        var prop = Instantiate(objectToPool.obj);
        prop.transform.position = new Vector3(x, y, 0);
        // The root and all of its child transforms are put on "Layer 1", so every part of the prop
        // shares one layer.
        prop.layer = LayerMask.NameToLayer("Layer 1");

        var layerTransforms = prop.GetComponentsInChildren<Transform>();
        for (int i = 0; i < layerTransforms.Length; i++)
            layerTransforms[i].gameObject.layer = LayerMask.NameToLayer("Layer 1");

        // Trigger colliders stay as they are. Only a solid collider is switched on or off by
        // addCollider.
        var col = prop.GetComponent<Collider2D>();
        if (col && !col.isTrigger)
            col.enabled = addCollider;

        var rend = prop.GetComponent<SpriteRenderer>();
        // A custom sprite is loaded only when the prefab has a renderer without a sprite and a
        // sprite ID was given. The sprite is assigned inside the callback, once the data arrives.
        if (rend && !rend.sprite && !string.IsNullOrEmpty(spriteId))
        {
            AIDB.Instance.GetSpriteData(spriteId, (data) =>
            {
                var raw = data.data;
                // The first B64_COUNT characters are dropped before Base64 decoding. LoadImage
                // then replaces the placeholder texture size with the decoded image's own size.
                raw = raw.Substring(ConstantVars.B64_COUNT);
                var imgData = System.Convert.FromBase64String(raw);

                var texture = new Texture2D(data.width, data.height);
                texture.LoadImage(imgData);
                rend.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            });
        }

        if (SceneBiomeInfo.Instance.Biome == SceneBiome.Forest)
        {
            // These tags mark ground-level props that always draw under characters, at sorting
            // order 1.
            var propUnderPerson = prop.tag == "flower" || prop.tag == "grass" ||
                                  prop.tag == "mashroom"
                                  || prop.tag == "rock" || prop.tag == "lilies";
            var biome = ((TilePlacement)WorldBuilder.Instance.CurrentBiome);
            // Other props get an order that rises as y falls: maxY - floor(y / TILE_SIZE) + 1,
            // with a floor of 3. With maxY 20 and a prop in row 5 that gives 16. A prop in row 19
            // would get 2, which is raised to 3, so it still draws above ground props.
            prop.GetComponent<SpriteRenderer>().sortingOrder =
                propUnderPerson ? 1 :
                biome.maxY - Mathf.FloorToInt(y / ConstantVars.TILE_SIZE) + 1 < 3 ? 3 :
                biome.maxY - Mathf.FloorToInt(y / ConstantVars.TILE_SIZE) + 1;
            int orderLayer = prop.GetComponent<SpriteRenderer>().sortingOrder;

            // The prop's name, final position, sorting order, collider flag and sprite ID go into
            // the biome record, and the object itself is also tracked.
            biome.SetProp(prop.name, prop.transform.position.x, prop.transform.position.y, orderLayer, addCollider, spriteId);
            biome.AddProp(prop);
        }
    }

    void HandleDeleteProp(string name, float x, float y)
    {
        // Removal happens only through the forest biome, which finds the prop by name and
        // position. Other biomes ignore the request.
        if (SceneBiomeInfo.Instance.Biome == SceneBiome.Forest)
        {
            ((TilePlacement)WorldBuilder.Instance.CurrentBiome).RemoveProp(name, x, y);
        }
    }

    void HandleEditAITexture(string data, string objName, string spriteId)
    {
        // The data is a JSON list of positions for props sharing objName. The first entry fixes
        // which sprite is saved as the "old" one, so the list must not be empty.
        var jsonData = JsonConvert.DeserializeObject<List<AIData>>(data);
        TilePlacement biome = (TilePlacement)WorldBuilder.Instance.CurrentBiome;
        // The sprite is read before the new one is fetched, so the undo entry can restore it.
        Sprite oldSprite = biome.GetOldTexture(objName, jsonData[0].X, jsonData[0].Y);

        AIDB.Instance.GetSpriteData(spriteId, (spriteData) =>
        {
            var raw = spriteData.data;
            raw = raw.Substring(ConstantVars.B64_COUNT);
            var imgData = System.Convert.FromBase64String(raw);

            var texture = new Texture2D(spriteData.width, spriteData.height);
            texture.LoadImage(imgData);

            var names = new List<string>();
            var xPos = new List<float>();
            var yPos = new List<float>();

            // One decoded texture backs a new Sprite for each listed position, and each position's
            // sprite ID is recorded too, so the change can be saved and redone.
            for (var i = 0; i < jsonData.Count; i++)
            {
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                biome.SetCustomSpriteId(objName, jsonData[i].X, jsonData[i].Y, spriteId);
                biome.SetPropSprite(objName, jsonData[i].X, jsonData[i].Y, sprite);

                names.Add(objName);
                xPos.Add(jsonData[i].X);
                yPos.Add(jsonData[i].Y);
            }

            // The edit is stored as one action covering every position, so a single undo reverts
            // the whole batch.
            actions.Push(new EditTextureAction(names, xPos, yPos, spriteId, oldSprite));
        });
    }

    void HandleMassPlaceTile(int tileId, bool addCollider)
    {
        // Tile lookup always goes through the forest biome's tables, but bulk placement in the
        // record is carried out only in a forest scene.
        var isForest = SceneBiomeInfo.Instance.Biome == SceneBiome.Forest;
        TilePlacement biome = (TilePlacement)WorldBuilder.Instance.CurrentBiome;
        // The chosen tile becomes the previous tile even when the scene is not a forest.
        TileBase tile = addCollider ? biome.getTileCollider(tileId) : biome.getTile(tileId);
        MouseEditor.Instance.SetPrevTile(tile);

        if (isForest)
        {
            biome.MassPlaceTile(tileId, addCollider);
        }
    }

    void HandleDoAction(bool undo)
    {
        // Undo takes from the action stack and redo from the undone stack. An empty source stack
        // makes the call do nothing.
        int size = undo ? actions.Count : undoneActions.Count;

        if (size == 0)
            return;

        var action = undo ? actions.Pop() : undoneActions.Pop();
        // An entry with a sprite restores that stored sprite. An entry with no sprite must fetch
        // its image again by SpriteId.
        var newSprite = action.Sprite == null;
        var biome = (TilePlacement)WorldBuilder.Instance.CurrentBiome;

        // Clearing the custom sprite ID marks these props as back on a non-custom sprite.
        if (action.Sprite)
        {
            // Resetting the sprite
            for (var a = 0; a < action.ObjName.Count; a++)
            {
                biome.SetCustomSpriteId(action.ObjName[a], action.X[a], action.Y[a], string.Empty);
                biome.SetPropSprite(action.ObjName[a], action.X[a], action.Y[a], action.Sprite);
            }
        }
        else
        {
            // Redo decodes the stored sprite ID the same way as spawning, then reapplies the
            // sprite and ID to each recorded prop.
            AIDB.Instance.GetSpriteData(action.SpriteId, (data) =>
            {
                var raw = data.data;
                raw = raw.Substring(ConstantVars.B64_COUNT);
                var imgData = System.Convert.FromBase64String(raw);

                var texture = new Texture2D(data.width, data.height);
                texture.LoadImage(imgData);
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                for (var a = 0; a < action.ObjName.Count; a++)
                {
                    biome.SetCustomSpriteId(action.ObjName[a], action.X[a], action.Y[a], action.SpriteId);
                    biome.SetPropSprite(action.ObjName[a], action.X[a], action.Y[a], sprite);
                }
            });
        }

        // The inverse entry goes onto the other stack. If this entry had no sprite, the inverse
        // keeps the sprite read now at the first position. Otherwise it keeps null, so it will
        // fetch by SpriteId next time. Undo and redo therefore alternate between restoring the
        // stored sprite and fetching it again.
        var oldSprite = newSprite ? biome.GetOldTexture(action.ObjName[0], action.X[0], action.Y[0]) : null;
        (undo ? undoneActions : actions).Push(new EditTextureAction(action.ObjName, action.X, action.Y, action.SpriteId, oldSprite));
    }

    void HandleDoUpdateColliders(string id, float offsetX, float offsetY, float width, float height)
    {
        TilePlacement biome = (TilePlacement)WorldBuilder.Instance.CurrentBiome;
        // Every object of this type in the biome gets the new collider offset and size. The change
        // is not recorded for undo.
        biome.UpdateColliderOfObjectsOfType(id, offsetX, offsetY, width, height);
    }

    void HandleMassPlaceProp(int poolIndex, int objectIndex, bool addCollider, string spriteId)
    {
        TilePlacement biome = (TilePlacement)WorldBuilder.Instance.CurrentBiome;

        // The loop walks the full ForestSize by ForestSize grid, turning each cell index into a
        // world position with TILE_SIZE. A size of 3 gives 9 candidate cells.
        for (int i = 0; i < biome.ForestSize; i++)
        {
            for (int j = 0; j < biome.ForestSize; j++)
            {
                float x = i * ConstantVars.TILE_SIZE;
                float y = j * ConstantVars.TILE_SIZE;

                // Cells that XYIsFree reports as taken are skipped. Each free cell then goes
                // through the normal single-prop spawn, so it gets the same layering, collider and
                // record steps.
                if (!biome.XYIsFree(x, y, i, j))
                    continue;

                HandleSpawnProp(poolIndex, objectIndex, x, y, spriteId, addCollider);
            }
        }
    }

    /// <summary>
    /// Holds texture edits that can be undone; undo pops from here.
    /// </summary>
    Stack<EditTextureAction> actions = new Stack<EditTextureAction>();
    /// <summary>
    /// Holds undone texture edits waiting to be redone; redo pops from here.
    /// </summary>
    Stack<EditTextureAction> undoneActions = new Stack<EditTextureAction>();
}
