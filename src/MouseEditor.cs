/*
 * Turns left clicks on the world into edits while the editor is on (edit mode with a tool
 * chosen in EditingUI), sent through the local player's SyncEditing so that every peer applies
 * them. The select tool places the selected tile in the clicked cell on the Tile layer, or the
 * selected prop at the clicked point on the other layers; the eraser removes the tile in the
 * clicked cell, or the prop under the cursor. The other tools do nothing yet. The tile and prop
 * selection mirrors EditingUI's single selected item.
 */
using System.Collections.Generic;
using DungeonProcGen;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;

public class MouseEditor : MonoBehaviour
{
    public static MouseEditor Instance;

    /// <summary>
    /// Mask of the "Layer 1" physics layer that placed props are put on.
    /// </summary>
    public LayerMask layer1;

    public LayerEditing currentLayer { get; private set; } = LayerEditing.Tile;
    public EditingTool currentEditingTool { get; private set; }

    private bool toolChosen = false;
    private bool isPropSelected = false;
    private int selectedTile = -1;
    private int selectedPool = -1;
    private int selectedObject = -1;
    private TileBase prevTile;

    public bool editorEnabled => toolChosen && ModeSwitcher.Instance && ModeSwitcher.Instance.isEditMode;

    public List<EditObjectData> getBiomeObjects => PipelineRequester.Instance.GetAllObjects;

    private bool IsForest => SceneBiomeInfo.Instance.Biome == SceneBiome.Forest;

    public Tilemap tilemap
    {
        get
        {
            if (IsForest)
            {
                return ((TilePlacement)WorldBuilder.Instance.CurrentBiome).baseMap;
            }
            return DungeonMapGenerator.Instance.getTilemap;
        }
    }

    private float CellSize => IsForest ? ConstantVars.TILE_SIZE : DungeonMapGenerator.Instance.dungeonData.tileSize;

    void Awake()
    {
        Instance = this;
    }

    public void SetPrevTile(TileBase tile)
    {
        prevTile = tile;
    }

    public void SetEditingLayer(LayerEditing layer)
    {
        currentLayer = layer;
    }

    public void SetEditingTool(EditingTool tool)
    {
        currentEditingTool = tool;
        toolChosen = true;
    }

    public void SelectObject(int poolIndex, int objectIndex)
    {
        selectedPool = poolIndex;
        selectedObject = objectIndex;
        isPropSelected = true;
    }

    public void SelectTile(int tileId)
    {
        selectedTile = tileId;
        isPropSelected = false;
    }

    public void MassPlaceTiles()
    {
        SyncEditing syncEditing = NetworkClient.localPlayer.GetComponent<SyncEditing>();
        if (isPropSelected)
        {
            syncEditing.MassPlaceProp(selectedPool, selectedObject, EditingUI.Instance.AddCollider, EditingUI.Instance.GetSpriteId);
        }
        else if (selectedTile >= 0)
        {
            syncEditing.MassPlaceTile(selectedTile, EditingUI.Instance.AddCollider);
        }
    }

    void Update()
    {
        if (!editorEnabled || !NetworkClient.localPlayer)
        {
            return;
        }

        if (!Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SyncEditing syncEditing = NetworkClient.localPlayer.GetComponent<SyncEditing>();

        if (currentEditingTool == EditingTool.SelectTool)
        {
            if (currentLayer == LayerEditing.Tile)
            {
                if (!isPropSelected && selectedTile >= 0 && GetCell(world, out int x, out int y))
                {
                    syncEditing.SpawnTile(selectedTile, x, y, EditingUI.Instance.AddCollider);
                }
            }
            else if (isPropSelected)
            {
                syncEditing.SpawnProp(selectedPool, selectedObject, world.x, world.y, EditingUI.Instance.GetSpriteId, EditingUI.Instance.AddCollider);
            }
        }
        else if (currentEditingTool == EditingTool.EraserTool)
        {
            if (currentLayer == LayerEditing.Tile)
            {
                if (GetCell(world, out int x, out int y))
                {
                    syncEditing.DeleteTile(x, y);
                }
            }
            else
            {
                GameObject prop = GetPropAt(world);
                if (prop)
                {
                    syncEditing.DeleteProp(prop.name, prop.transform.position.x, prop.transform.position.y);
                }
            }
        }
    }

    // The tilemap cell under a world point; false outside the forest map.
    private bool GetCell(Vector3 world, out int x, out int y)
    {
        x = Mathf.FloorToInt(world.x / CellSize);
        y = Mathf.FloorToInt(world.y / CellSize);

        if (!IsForest)
        {
            return true;
        }

        int size = ((TilePlacement)WorldBuilder.Instance.CurrentBiome).ForestSize;
        return x >= 0 && y >= 0 && x < size && y < size;
    }

    // The placed prop under a world point, found as Raycaster finds it; null if none.
    private GameObject GetPropAt(Vector3 world)
    {
        RaycastHit2D hit = Physics2D.Raycast(world, Vector2.zero, 100f, layer1);
        if (!hit)
        {
            return null;
        }

        GameObject go = hit.collider.gameObject;
        if (hit.collider.name == "Trigger")
        {
            go = go.transform.parent.gameObject;
        }
        return go;
    }
}
