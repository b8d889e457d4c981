// The world-building editor scene (`EmptyWorld`): the world tester on its canvas with the grid and cell view
// prefabs, the editor's tools, inspector panels, AI, load, upload and object palette panels, the phantom cursor
// follower, and the services' clients, with blank art. The player reaches this scene logged in (start scene),
// so it holds an AutoLogin.
using Helpers.Raycast;
using Helpers.Spawners;
using TMPro;
using UI;
using UI.SpriteDisplayers;
using UI.Tools;
using UI.WorldSaveLoad;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WorldBuilding;
using WorldBuilding.UI;
using WorldBuilding.UI.InspectorPanels;
using WorldBuilding.UI.Tools;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// Builds the editor scene in order: services, prefab templates, the editor's controls and
        /// panels, then the canvas; controls get distinct names, e.g. AICloseButton,
        /// LoadCloseButton and UploadCloseButton, so a command can find each by name without #N.
        /// </summary>
        static void EmptyWorld()
        {
            MainCamera(new Vector3(0, 0, -10), 10);
            Add<EventSystem>(Make("EventSystem"));
            Add<AutoLogin>(Make("AutoLogin"));
            Add<SceneSLSystem>(Make("SceneSLSystem"));
            Add<AIDB>(Make("AIDB"));
            Add<PipelineRequester>(Make("PipelineRequester"), ("initializeIt", false));

            Button NewButton(string name, GameObject parent) => Add<Button>(Make(name, parent));
            Toggle NewToggle(string name, GameObject parent, ToggleGroup group = null)
            {
                Toggle toggle = Add<Toggle>(Make(name, parent));
                toggle.group = group;
                return toggle;
            }
            // The displayer and the Image it is given share one object.
            ImageSpriteDisplayer NewImage(GameObject go) => Add<ImageSpriteDisplayer>(go, ("image", Add<Image>(go)));
            GameObject NewPrefab(GameObject go)
            {
                // Wire runs on every script on the object and its children, filling only fields
                // still empty, before MakeAsset marks the object; fields passed to Add earlier
                // stay as given.
                foreach (MonoBehaviour c in go.GetComponentsInChildren<MonoBehaviour>()) Wire(c);
                EngineLoop.MakeAsset(go);
                return go;
            }
            GameObject NewPanel(string name)
            {
                GameObject go = Make(name);
                go.layer = 5;
                Add<CanvasGroup>(go);
                return go;
            }

            // Prefabs: a cell (sprite and raycast collider; the player's collider on a layer the editor's rays skip), the grid.
            GameObject cell = Make("WorldCellView");
            GameObject playerCollider = Make("PlayerCollider", cell);
            // The player collider sits on a child so it can have its own layer; layer 2 is bit
            // value 4 in a mask, outside the raycast helper's mask of 1 below, which holds layer 0
            // alone.
            playerCollider.layer = 2;
            Add<WorldCellView>(cell, ("spriteRenderer", Add<SpriteRenderer>(cell)), ("raycastPolygonCollider2D", Add<PolygonCollider2D>(cell)),
                ("playerPolygonCollider2D", Add<PolygonCollider2D>(playerCollider)));
            GameObject grid = Make("WorldGridView");
            // The cell becomes a prefab first, and the grid's prefab field points at its
            // WorldCellView.
            Add<WorldGridView>(grid, ("cellViewPrefab", NewPrefab(cell).GetComponent<WorldCellView>()));
            NewPrefab(grid);

            // The editor's UI, put under the canvas below.
            var raycastHelper = Add<RaycastHelper>(Make("RaycastHelper"), ("layerMask", (LayerMask)1));
            GameObject toolsObject = Make("Tools");
            var tools = new BaseWorldBuildingTool[]
            {
                Add<SelectTool>(Make("SelectTool", toolsObject), ("supportDragging", true)),
                Add<BoxSelectTool>(Make("BoxSelectTool", toolsObject), ("supportDragging", true)),
                Add<EraserTool>(Make("EraserTool", toolsObject)),
                Add<HandTool>(Make("HandTool", toolsObject), ("supportDragging", true)),
                Add<RotateTool>(Make("RotateTool", toolsObject), ("supportDragging", true)),
                Add<ScaleTool>(Make("ScaleTool", toolsObject), ("supportDragging", true)),
                Add<ObjectsCollectionTool>(Make("ObjectsCollectionTool", toolsObject)),
            };
            var toolGroup = Add<ToggleGroup>(toolsObject);
            // Each tool's toggle lives on the tool's own object and is named after it, e.g.
            // SelectToolToggle; all of them share toolGroup on the Tools object.
            foreach (BaseWorldBuildingTool tool in tools) Set(tool, "toggle", NewToggle(tool.name + "Toggle", tool.gameObject, toolGroup));
            GameObject toolsControllerObject = Make("WorldBuildingUIToolsController");
            var toolsController = Add<WorldBuildingUIToolsController>(toolsControllerObject, ("tools", tools));
            // Each name gives one button: "zoomIn" fills the field zoomInButton with an object
            // named ZoomInButton, its first letter raised.
            foreach (string field in new[] { "zoomIn", "zoomOut", "flipHorizontally", "flipVertically", "saveWorld", "loadWorld", "aiGeneration" })
                Set(toolsController, field + "Button", NewButton(char.ToUpper(field[0]) + field[1..] + "Button", toolsControllerObject));
            var dragHelper = Add<UIDragHelper>(Make("UIDragHelper"));
            var uiController = Add<WorldBuildingUIController>(Make("WorldBuildingUIController"), ("worldBuildingUIToolsController", toolsController),
                ("raycastHelper", raycastHelper), ("uiDragHelper", dragHelper));

            GameObject selectPanel = NewPanel("SelectInspectorPanel");
            // The panel's image, toggle and buttons are its own children and its UIBoxCollider
            // sits on the panel itself; Wire fills the fields left over.
            Wire(Add<SelectInspectorPanel>(selectPanel, ("imageSpriteDisplayer", NewImage(Make("CellImage", selectPanel))),
                ("playerColliderToggle", NewToggle("PlayerColliderToggle", selectPanel)),
                ("clearTileButton", NewButton("ClearTileButton", selectPanel)), ("generateButton", NewButton("CellGenerateButton", selectPanel)),
                ("boxCollider", Add<UIBoxCollider>(selectPanel))));

            GameObject cellRow = Make("CellDescription");
            // A row template: the ViewSpawner on Cells gets it as its prefab, with Cells as its
            // container.
            Add<WorldCellViewDescriptionView>(cellRow, ("imageSpriteDisplayer", NewImage(cellRow)), ("positionText", Add<TextMeshProUGUI>(cellRow)));
            GameObject boxPanel = NewPanel("BoxSelectInspectorPanel");
            GameObject cellRows = Make("Cells", boxPanel);
            Wire(Add<BoxSelectInspectorPanel>(boxPanel, ("uiBoxCollider", Add<UIBoxCollider>(boxPanel)),
                ("viewSpawner", Add<ViewSpawner>(cellRows, ("prefab", NewPrefab(cellRow)), ("container", cellRows.transform)))));

            GameObject ai = Make("AIGenerationUI");
            GameObject aiPanel = Make("AIPanel", ai);
            // One digit validator serves both the width and height fields; the prompt field has
            // none.
            var digits = (TMP_InputValidator)ScriptableObject.CreateInstance(typeof(TMP_DigitValidator));
            TMP_InputField NewField(string name, TMP_InputValidator validator = null)
            {
                var field = Add<TMP_InputField>(Make(name, aiPanel));
                field.inputValidator = validator;
                return field;
            }
            // AIGenerationUI sits on the outer object while its controls live under aiPanel, which
            // it also gets as panelObject.
            Add<AIGenerationUI>(ai, ("imageSpriteDisplayer", NewImage(Make("GeneratedImage", aiPanel))), ("generateButton", NewButton("AIGenerateButton", aiPanel)),
                ("closeButton", NewButton("AICloseButton", aiPanel)), ("textPromptInputField", NewField("PromptInput")),
                ("widthPromptInputField", NewField("WidthInput", digits)), ("heightPromptInputField", NewField("HeightInput", digits)),
                ("isPropToggle", NewToggle("AIPropToggle", aiPanel)), ("panelObject", aiPanel));

            GameObject worldRow = Make("WorldLoadItem");
            Add<WorldLoadItemView>(worldRow, ("toggle", Add<Toggle>(worldRow)));
            GameObject loadPanel = NewPanel("WorldLoadPanel");
            GameObject worldRows = Make("Worlds", loadPanel);
            Add<ToggleGroup>(worldRows);
            // The Worlds object holds a ToggleGroup and is the spawner's container; the row
            // template carries its own Toggle.
            Wire(Add<WorldLoadPanel>(loadPanel, ("confirmLoadButton", NewButton("ConfirmLoadButton", loadPanel)),
                ("closeButton", NewButton("LoadCloseButton", loadPanel)), ("backgroundButton", NewButton("LoadBackgroundButton", loadPanel)),
                ("viewSpawner", Add<ViewSpawner>(worldRows, ("prefab", NewPrefab(worldRow)), ("container", worldRows.transform)))));

            GameObject uploadPanel = NewPanel("UploadAssetPanel");
            Wire(Add<UploadAssetPanel>(uploadPanel, ("uploadButton", NewButton("UploadButton", uploadPanel)),
                ("closeButton", NewButton("UploadCloseButton", uploadPanel)), ("backgroundButton", NewButton("UploadBackgroundButton", uploadPanel)),
                ("isPropToggle", NewToggle("UploadPropToggle", uploadPanel))));

            // The object palette: category toggles and item buttons spawned from their prefabs.
            GameObject category = Make("PaletteCategory");
            Add<ObjectsCollectionCategoryView>(category, ("spriteDisplayer", NewImage(category)), ("toggle", Add<Toggle>(category)));
            GameObject item = Make("PaletteItem");
            Add<ObjectsCollectionItemView>(item, ("spriteDisplayer", NewImage(item)), ("button", Add<Button>(item)));
            GameObject palette = Make("ObjectsCollectionPanel");
            GameObject paletteBody = Make("ObjectsCollection", palette);
            GameObject categories = Make("Categories", paletteBody);
            Add<ToggleGroup>(categories);
            GameObject items = Make("Items", paletteBody);
            // The component sits on the outer palette, while panelObject is the body inside it
            // holding both spawners and the two buttons.
            Add<ObjectsCollectionPanel>(palette, ("panelObject", paletteBody),
                ("categoriesSpawner", Add<ViewSpawner>(categories, ("prefab", NewPrefab(category)), ("container", categories.transform))),
                ("itemsSpawner", Add<ViewSpawner>(items, ("prefab", NewPrefab(item)), ("container", items.transform))),
                ("massReplaceButton", NewButton("MassReplaceButton", paletteBody)), ("uploadButton", NewButton("UploadAssetButton", paletteBody)));

            GameObject phantom = Make("PhantomCursorFollower");
            GameObject phantomBody = Make("PhantomBody", phantom);
            Add<PhantomCursorFollowerView>(phantom, ("body", phantomBody), ("raycastHelper", raycastHelper),
                ("spriteDisplayer", Add<SpriteRendererSpriteDisplayer>(phantomBody, ("spriteRenderer", Add<SpriteRenderer>(phantomBody)))));
            // The body, which carries the sprite displayer, starts inactive; the outer follower
            // object stays active.
            phantomBody.SetActive(false);

            // The canvas with the tester comes last, so that the tools listen to their toggles before it selects the first.
            GameObject canvas = Make("Canvas");
            // The canvas's RectTransform covers the whole screen, Camera.ScreenWidth by
            // Camera.ScreenHeight.
            Add<RectTransform>(canvas).sizeDelta = new Vector2(Camera.ScreenWidth, Camera.ScreenHeight);
            Add<Canvas>(canvas);
            // The objects made so far move under the canvas keeping their local positions, as
            // SetParent with false keeps local values.
            foreach (GameObject go in new[] { raycastHelper.gameObject, dragHelper.gameObject, toolsObject, toolsController.gameObject, uiController.gameObject,
                         selectPanel, boxPanel, ai, loadPanel, uploadPanel, palette })
                go.transform.SetParent(canvas.transform, false);
            Toggle placeProps = NewToggle("PlacePropsToggle", canvas);
            // Placing props starts switched on.
            placeProps.isOn = true;
            // The tester gets the grid prefab, the UI controller, its own generate button and the
            // props toggle.
            Add<WorldBuildingTester>(canvas, ("worldGridViewPrefab", grid.GetComponent<WorldGridView>()), ("worldBuildingUIController", uiController),
                ("generateWorldButton", NewButton("GenerateWorldButton", canvas)), ("placePropsToggle", placeProps));
        }
    }
}
