/*
 * Drives the map editor's side panel: it builds palette entries for tiles, biome props and custom
 * sprites fetched from AIDB, filters them by category, search text and layer, and forwards tool,
 * layer and item choices to MouseEditor.Instance. Start fills the layer dropdown and hooks the
 * buttons; InitEditItemObjects rebuilds the palette and needs MouseEditor.Instance to exist.
 * Entries call back into OnSelectEditItem, which keeps selectedObj for the getters. prevLayer and
 * selectedCategory carry state between category clicks, layer changes and searches.
 */
using System.Collections.Generic;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class EditingUI : MonoBehaviour
{
    [Header("Tools Panel")]
    [SerializeField]
    Button selectToolButton;
    [SerializeField]
    Button eraserToolButton;
    [SerializeField]
    Button handToolButton;
    [SerializeField]
    Button areaSelectToolButton;
    [SerializeField]
    Button cloneStampToolButton;
    [SerializeField]
    Button maskSelectToolButton;

    [Header("Action Panel")]
    [SerializeField]
    Button undoButton;
    [SerializeField]
    Button redoButton;
    [SerializeField]
    Button zoomInButton;
    [SerializeField]
    Button zoomOutButton;
    [SerializeField]
    Button deleteButton;
    [SerializeField]
    Button resetButton;

    [Header("Misc")]

    [SerializeField]
    Color selectedColor;

    [SerializeField]
    GameObject editItemPrefab;
    [SerializeField]
    Transform editItemLocationTiles;

    [SerializeField]
    Transform editItemLocationProps;

    [SerializeField]
    Toggle tileLayer;

    [SerializeField]
    Toggle layer1;
    [SerializeField]
    Toggle layer2;
    [SerializeField]
    Toggle layer3;
    [SerializeField]
    Toggle layer4;

    [SerializeField]
    Sprite[] tileSprites;

    [SerializeField]
    Toggle addColliderToggle;

    [SerializeField]
    TMP_InputField searchInput;

    [SerializeField]
    Button uploader;

    [SerializeField]
    Button massPlaceButton;
    [SerializeField]
    Button colliderButton;

    [SerializeField]
    ColliderEditor colliderEditor;

    [Header("Categories")]
    [SerializeField]
    GameObject categoryContent;
    [SerializeField]
    Button categoryPrefab;
    [SerializeField]
    Button[] categoryButtons;

    /// <summary>
    /// Category chosen by the last category button, null until one is clicked; while null, search
    /// does not filter by category.
    /// </summary>
    string selectedCategory;

    [Header("Dropdown")]
    [SerializeField]
    TMP_Dropdown dropdown;
    /// <summary>
    /// Text of the last non-Tile layer applied, so leaving and re-entering prop categories restores
    /// it; stays null until such a layer is chosen.
    /// </summary>
    string prevLayer;

    Color prevColor;
    /// <summary>
    /// Button currently highlighted as the active tool, with prevColor holding its colour from
    /// before the highlight.
    /// </summary>
    Button prevButton;

    List<EditItemObject> editItemObjects = new List<EditItemObject>();

    EditItemObject selectedObj;
    public static EditingUI Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Returns the pool index and object index of the selected edit item
    // Returns -1,-1 if no selected edit item
    public (int poolIndex, int objectIndex) GetSelectedItemIJ
    {
        get
        {
            // Custom-sprite entries are created with both indices -1, so a selected custom sprite
            // also yields (-1, -1); spriteId tells it apart from no selection.
            if (selectedObj == null) return (-1, -1);
            else return (selectedObj.poolIndex, selectedObj.objectIndex);
        }
    }

    public bool AddCollider => addColliderToggle.isOn;

    // Returns the sprite of the selected edit item, or null if nothing is selected
    public Sprite GetSelectedSprite
    {
        get
        {
            if(selectedObj)
            {
                return selectedObj.sprite;
            }
            else
            {
                return null;
            }
        }
    }

    public string GetSpriteId
    {
        get
        {
            if (selectedObj)
            {
                return selectedObj.spriteId;
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Predicate for List.FindIndex, matching the dropdown option whose text is the remembered prop
    /// layer.
    /// </summary>
    private bool IsPrevLayer(TMP_Dropdown.OptionData option)
    {
        return option.text == prevLayer;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Options are filled before the first layer change so the dropdown starts at index 0,
        // Tile, matching the tile palette that ChangeEditingLayer shows.
        InitDropdownOptions();
        ChangeEditingLayer("Tile");
        selectToolButton.onClick.AddListener(() => { ChangeSelectedTool(EditingTool.SelectTool, selectToolButton); });
        eraserToolButton.onClick.AddListener(() => { ChangeSelectedTool(EditingTool.EraserTool, eraserToolButton); });
        handToolButton.onClick.AddListener(() => { ChangeSelectedTool(EditingTool.Hand, handToolButton); });
        areaSelectToolButton.onClick.AddListener(() => { ChangeSelectedTool(EditingTool.AreaSelect, areaSelectToolButton); });
        cloneStampToolButton.onClick.AddListener(() => { ChangeSelectedTool(EditingTool.CloneStampTool, cloneStampToolButton); });
        maskSelectToolButton.onClick.AddListener(() => { ChangeSelectedTool(EditingTool.MaskSelect, maskSelectToolButton); });
        // DoAction takes true for undo and false for redo, applied through the local player's
        // SyncEditing component.
        undoButton.onClick.AddListener(() => { NetworkClient.localPlayer.GetComponent<SyncEditing>().DoAction(true); });
        redoButton.onClick.AddListener(() => { NetworkClient.localPlayer.GetComponent<SyncEditing>().DoAction(false); });
        // A smaller orthographic size shows less of the world, so subtracting 1 zooms in.
        zoomInButton.onClick.AddListener(() => { Camera.main.orthographicSize -= 1; });
        zoomOutButton.onClick.AddListener(() => { Camera.main.orthographicSize += 1; });
        deleteButton.onClick.AddListener(() => { });
        resetButton.onClick.AddListener(() => { });
        searchInput.onValueChanged.AddListener(OnSearchChange);
        if (dropdown)
        {
            dropdown.onValueChanged.AddListener(ChangeEditingLayerDropdown);
        }
        foreach (var button in categoryButtons)
        {
            // Each category button's GameObject name is the category string compared against item
            // categories, so names must match exactly, for example "Tile" or "custom".
            string categoryName = button.gameObject.name;
            button.onClick.AddListener(() => OnCategoryButtonClick(categoryName));
        }
        uploader.onClick.AddListener(() => { });
        massPlaceButton.onClick.AddListener(MassPlace);
        colliderButton.onClick.AddListener(EditCollider);
    }

    private void OnCategoryButtonClick(string categoryName)
    {
        selectedCategory = categoryName;
        UpdateItemsByCategory(selectedCategory);

        // The tile palette works on the Tile layer, index 0 in the dropdown.
        if (selectedCategory == "Tile")
        {
            dropdown.value = 0;
        }
        else
        {
            // Other categories return to the remembered prop layer, or to Layer 1 at index 1 if
            // there is none; for example, after Layer 3 was chosen this sets index 3.
            dropdown.value = prevLayer != null ? dropdown.options.FindIndex(IsPrevLayer) : 1;
        }

        if (MouseEditor.Instance)
        {
            // Applied explicitly because assigning the index the dropdown already holds does not
            // raise onValueChanged.
            ChangeEditingLayerDropdown(dropdown.value);
        }
    }

    public void UpdateItemsByCategory(string category)
    {
        // Hides every entry outside the category, tiles and props alike, whichever container holds
        // it.
        foreach (var item in editItemObjects)
        {
            item.gameObject.SetActive(item.category == category);
        }
    }

    private void InitDropdownOptions()
    {
        if(dropdown)
        {
            // The option order fixes the index mapping used elsewhere: 0 is Tile and 1 to 4 are
            // Layer 1 to Layer 4.
            dropdown.options.Clear();
            dropdown.options.Add(new TMP_Dropdown.OptionData("Tile"));
            dropdown.options.Add(new TMP_Dropdown.OptionData("Layer 1"));
            dropdown.options.Add(new TMP_Dropdown.OptionData("Layer 2"));
            dropdown.options.Add(new TMP_Dropdown.OptionData("Layer 3"));
            dropdown.options.Add(new TMP_Dropdown.OptionData("Layer 4"));
            dropdown.value = 0;
            dropdown.RefreshShownValue();
        }
    }

    public void ChangeEditingLayerDropdown(int value)
    {
        // Translates the index back through the option text, so the name-to-layer mapping lives in
        // ChangeEditingLayer's switch.
        ChangeEditingLayer(dropdown.options[value].text);
    }

    private void ChangeEditingLayer(string layerName)
    {
        // Any text outside the five known names falls through to Tile.
        LayerEditing layer = LayerEditing.Tile;
        switch(layerName)
        {
            case "Tile":
                layer = LayerEditing.Tile;
                break;
            case "Layer 1":
                layer = LayerEditing.Layer1;
                break;
            case "Layer 2":
                layer = LayerEditing.Layer2;
                break;
            case "Layer 3":
                layer = LayerEditing.Layer3;
                break;
            case "Layer 4":
                layer = LayerEditing.Layer4;
                break;
        }

        // The Tile layer shows the tile container and hides props; any other layer does the
        // reverse and is remembered in prevLayer for OnCategoryButtonClick.
        if(layer == LayerEditing.Tile)
        {
            editItemLocationTiles.gameObject.SetActive(true);
            editItemLocationProps.gameObject.SetActive(false);
        }
        else
        {
            editItemLocationTiles.gameObject.SetActive(false);
            editItemLocationProps.gameObject.SetActive(true);
            prevLayer = layerName;
        }

        if (MouseEditor.Instance)
        {
            MouseEditor.Instance.SetEditingLayer(layer);
        }
    }

    void ChangeSelectedTool(EditingTool tool, Button button)
    {
        // Reset the color of the previously selected button
        if (prevButton)
        {
            // Restores the old button first, so clicking the same button again resets it before it
            // is re-highlighted.
            prevButton.image.color = prevColor;
        }
        MouseEditor.Instance.SetEditingTool(tool);

        prevButton = button;
        // Read before recolouring so prevColor holds the button's normal colour, not
        // selectedColor.
        prevColor = button.image.color;
        button.image.color = selectedColor;
    }

    void Clear()
    {
        for (int i = 0; i < editItemObjects.Count; i++)
        {
            // Destroys the GameObjects before emptying the list so no palette entry stays in the
            // scene without a reference.
            Destroy(editItemObjects[i].gameObject);
        }
        editItemObjects.Clear();
    }

    public void InitEditItemObjects()
    {
        Clear();

        for(int i=0;i<tileSprites.Length;i++)
        {
            GameObject obj = Instantiate(editItemPrefab, editItemLocationTiles);
            EditItemObject eio = obj.GetComponent<EditItemObject>();
            // Tiles use their array index as both pool and object index; index 0 is named grass, 1
            // dirt and every later index water.
            eio.Init(this, i == 0 ? "grass" : i == 1 ? "dirt" : "water", false, i, i, tileSprites[i], "", "Tile");
            editItemObjects.Add(eio);
        }

        // Biome props keep the pool and object indices MouseEditor gave them, which SelectObject
        // and the collider editor later receive.
        List<EditObjectData> objs = MouseEditor.Instance.getBiomeObjects;
        for (int i = 0; i < objs.Count; i++)
        {
            GameObject obj = Instantiate(editItemPrefab, editItemLocationProps);
            EditItemObject eio = obj.GetComponent<EditItemObject>();
            eio.Init(this, objs[i].name, true, objs[i].poolIndex, objs[i].objectIndex, objs[i].sprite, "", objs[i].category);
            editItemObjects.Add(eio);
        }

        // Instantiate EditItemObjects for sprite_ids in "custom" biome
        AIDB.Instance.GetSpriteIDs(ids =>
        {
            // Custom sprites are added inside callbacks, so they join editItemObjects after this
            // method returns, in the order their data arrives.
            if (ids != null)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Copied because the for loop's i is one shared variable that would have
                    // reached ids.Count by the time the callback runs.
                    int index = i;
                    // Instantiate an EditItemObject for each sprite_id
                    AIDB.Instance.GetSpriteData(ids[i].id, data =>
                    {
                        string data64 = data.data;
                        // Drops the first ConstantVars.B64_COUNT characters so only the Base64
                        // payload is decoded.
                        data64 = data64.Substring(ConstantVars.B64_COUNT);

                        byte[] b = System.Convert.FromBase64String(data64);

                        Texture2D texture = new Texture2D(data.width, data.height);
                        // LoadImage decodes the bytes as an encoded image and resizes the texture
                        // to the image's own size.
                        texture.LoadImage(b);

                        GameObject obj = Instantiate(editItemPrefab, editItemLocationProps);
                        EditItemObject eio = obj.GetComponent<EditItemObject>();
                        // Custom entries carry pool and object index -1, category "custom" and
                        // their id as both name and spriteId, with the pivot at the sprite's
                        // centre.
                        eio.Init(this, ids[index].id, true, -1, -1, Sprite.Create(texture, new Rect(0, 0, data.width, data.height), new Vector2(0.5f, 0.5f)), ids[index].id, "custom");
                        editItemObjects.Add(eio);
                    });
                }
            }
        });

    }

    public void OnSelectEditItem(EditItemObject obj)
    {
        // Re-clicking the selected entry stops here, since EditItemObject has already kept its
        // highlight.
        if(selectedObj == obj)
        {
            return;
        }
        selectedObj = obj;
        // The collider button appears only for props, while mass placement is offered for any
        // selection.
        colliderButton.gameObject.SetActive(selectedObj.isProp);
        massPlaceButton.gameObject.SetActive(true);
        for (int i = 0; i < editItemObjects.Count; i++)
        {
            // Only entries of the same kind lose their highlight, so one tile and one prop can
            // stay highlighted together.
            if (editItemObjects[i] != obj && editItemObjects[i].isProp == obj.isProp)
                editItemObjects[i].OnDeselect();
        }

        MouseEditor.Instance.SelectObject(obj.poolIndex, obj.objectIndex);

        if (obj.isProp)
        {
            MouseEditor.Instance.SelectObject(obj.poolIndex, obj.objectIndex);
        }
        else
        {
            MouseEditor.Instance.SelectTile(obj.poolIndex);
        }
    }

    private void OnSearchChange(string val)
    {
        List<EditItemObject> potentialObjects = new List<EditItemObject>();
        for (int i = 0; i < editItemObjects.Count; i++)
        {
            // Candidates are props on a prop layer or tiles on the Tile layer, limited to the
            // chosen category once one is set; entries outside this set keep their visibility.
            if (((editItemObjects[i].isProp && MouseEditor.Instance.currentLayer != LayerEditing.Tile)
            || (!editItemObjects[i].isProp && MouseEditor.Instance.currentLayer == LayerEditing.Tile))
            && (selectedCategory == null || editItemObjects[i].category == selectedCategory))
            {
                potentialObjects.Add(editItemObjects[i]);
            }
        }

        if (string.IsNullOrEmpty(val))
        {
            for (int i = 0; i < potentialObjects.Count; i++)
            {
                potentialObjects[i].gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < potentialObjects.Count; i++)
            {
                // Case-insensitive substring match; for example "GRa" matches "grass".
                if (potentialObjects[i].itemName.ToLower().Contains(val.ToLower()))
                {
                    potentialObjects[i].gameObject.SetActive(true);
                }
                else
                {
                    potentialObjects[i].gameObject.SetActive(false);
                }
            }
        }
    }

    private void MassPlace()
    {
        if (!selectedObj)
        {
        }
        else
        {
            MouseEditor.Instance.MassPlaceTiles();
        }
    }

    private void EditCollider()
    {
        // Hands the selected entry's sprite, indices and spriteId to the collider editor.
        colliderEditor.Init(selectedObj.sprite, selectedObj.poolIndex, selectedObj.objectIndex, selectedObj.spriteId);
    }
}
