// The forest scenes (`World`, `Forest`): the network manager, the world builder and its AI
// pipeline, the data services' clients, the editor, and the player prefab, with blank art.
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// Entry i here is the prefab and display name for entry i of forestTypes, so index 3 gives
        /// the prefab "BigRock", registered under Forest/Props/BigRock and tagged "big_rock". Both
        /// arrays must keep the same order. This one must be at least as long, because
        /// SpriteGenerateDialog walks types.Length and reads forestProps[i] at the same index.
        /// </summary>
        static readonly string[] forestProps =
            { "Tree", "Grass", "Rock", "BigRock", "Bush", "DeadTree", "Mashroom", "GrassRock", "Lilies", "DirtRock", "TallGrass", "Flower" };
        /// <summary>
        /// These are the lowercase keys for the same props. Prop sets them as tags, SemanticDB gets
        /// them as its forest objects, and the sprite dialog uses each one as an input's Type and
        /// sprite name.
        /// </summary>
        static readonly string[] forestTypes =
            { "tree", "grass", "rock", "big_rock", "bush", "dead_tree", "mashroom", "grass_rock", "lilies", "dirt_rock", "tall_grass", "flower" };

        static void Forest()
        {
            // Registering runs before anything else here. Once Forest/Tilemap has been registered,
            // later calls skip the whole block.
            RegisterForestAssets();
            Add<GameManager>(Make("GameManager"), ("playerPrefab", PlayerPrefab()));
            Add<EventSystem>(Make("EventSystem"));
            MainCamera(new Vector3(4, 4, -10), 5);

            Add<ArgumentReader>(Make("ArgumentReader"));
            Add<TestAssistant>(Make("TestAssistant"));
            Add<SceneBiomeInfo>(Make("SceneBiomeInfo"));
            Add<LevelSelector>(Make("LevelSelector"), ("currentWorldType", WorldType.Forest));
            Add<SceneSLSystem>(Make("SceneSLSystem"));
            Add<AIDB>(Make("AIDB"));
            Add<ColliderDB>(Make("ColliderDB"));
            Add<SemanticDB>(Make("SemanticDB"), ("forestObjects", forestTypes), ("dungeonObjects", new[] { "tile", "chair", "gold", "shield", "sword" }));

            // The dialog is built first because PipelineRequester needs it. The pool button is
            // made an asset so it can serve as the requester's buttonPrefab, and customPrefab is
            // looked up under the same Forest/Props/Custom key that RegisterForestAssets
            // registers.
            var dialog = SpriteGenerateDialog(forestTypes);
            GameObject poolButton = Make("PoolButton");
            Add<UnityEngine.UI.Button>(poolButton);
            Add<UnityEngine.UI.Text>(poolButton);
            EngineLoop.MakeAsset(poolButton);
            var pipeline = Add<PipelineRequester>(Make("PipelineRequester"), ("spriteGenerateDialog", dialog),
                ("buttonPrefab", poolButton), ("customPrefab", Resources.Load("Forest/Props/Custom")));
            // WorldBuilder holds the same PipelineRequester. Its procgenEditor is only set near
            // the end, once ProcgenEditor exists.
            Add<WorldBuilder>(Make("WorldBuilder"), ("pipeline", pipeline));

            GameObject editItem = Make("EditItem");
            Wire(Add<EditItemObject>(editItem));
            Add<UnityEngine.UI.Button>(editItem);
            EngineLoop.MakeAsset(editItem);
            GameObject playUI = Make("PlayModeUI"), editUI = Make("EditModeUI");
            // ModeSwitcher owns both UI roots. The edit-mode button is a child of playUI, so it
            // sits on the play-mode side.
            var modeSwitcher = Add<ModeSwitcher>(Make("ModeSwitcher"), ("playModeUI", playUI), ("editModeUI", editUI));
            Add<UnityEngine.UI.Button>(Make("EditModeButton", playUI)).onClick.AddListener(modeSwitcher.SetEditMode);
            Add<MinimapUI>(Make("MinimapUI", playUI), ("minimumCameraValue", 1f), ("maximumCameraValue", 10f), ("incrementCameraValue", 1f));
            // The MinimapUI is found again under playUI because the result of its Add is not kept.
            Own(playUI.GetComponentInChildren<MinimapUI>(), null, "increaseButton", "decreaseButton");
            GameObject editingUI = Make("EditingUI", editUI);
            // EditingUI gets three blank tile sprites in the same grass, dirt, water order as the
            // tiles RegisterForestAssets registers. It also gets four category buttons, made as
            // children of EditingUI in the order Tile, tree, rock, custom.
            Own(Add<EditingUI>(editingUI, ("editItemPrefab", editItem), ("colliderEditor", ColliderEditor()), ("tileSprites", new[] { BlankSprite("grass"), BlankSprite("dirt"), BlankSprite("water") }),
                ("categoryButtons", new[] { "Tile", "tree", "rock", "custom" }.Select(n => Add<UnityEngine.UI.Button>(Make(n, editingUI))).ToArray())), null,
                "selectToolButton", "eraserToolButton", "handToolButton", "areaSelectToolButton", "cloneStampToolButton", "maskSelectToolButton",
                "undoButton", "redoButton", "zoomInButton", "zoomOutButton", "deleteButton", "resetButton", "uploader", "massPlaceButton", "colliderButton",
                "editItemLocationTiles", "editItemLocationProps", "tileLayer", "layer1", "layer2", "layer3", "layer4", "addColliderToggle");
            Wire(editingUI.GetComponent<EditingUI>());
            // Own's result is used as the tabs component, both for its gameObject and for the Set
            // call below.
            var tabs = Own(Add<WorldEditTabs>(Make("WorldEditTabs", editUI)), null, "worldSettingTab", "playTab", "createTab", "generatorTab", "objectCollectionTab",
                "worldSettingPanel", "worldSettingCloseButton", "objectCollectionPanel", "objectCollectionCloseButton", "createCloseButton", "generatorPanel", "generatorCloseButton");
            // The create dialog is a child of the tabs object, so it can only be made after tabs.
            // Its game object then becomes the tabs' createPanel.
            var createDialog = Own(Add<ObjectCreateDialog>(Make("ObjectCreateDialog", tabs.gameObject)), null, "tileToggle", "propToggle", "mobToggle", "npcToggle", "selectButton");
            Set(tabs, "createPanel", createDialog.gameObject);
            // NameToLayer gives a layer index, and the shift turns it into a one-bit mask. If
            // "Layer 1" were index 8, the mask would be 1 << 8 = 256.
            Add<MouseEditor>(Make("MouseEditor"), ("layer1", (LayerMask)(1 << LayerMask.NameToLayer("Layer 1"))));
            Add<Raycaster>(Make("Raycaster"));
            Add<TargetUpdater>(Make("TargetUpdater"));
            // TargetPanel is made inside a new TargetUpdaterUI object. The component goes on that
            // parent, reached through transform.parent, and the yes, no and text controls are
            // children of the panel.
            GameObject targetPanel = Make("TargetPanel", Make("TargetUpdaterUI"));
            Add<TargetUpdaterUI>(targetPanel.transform.parent.gameObject, ("mainPanel", targetPanel), ("yesButton", Child<UnityEngine.UI.Button>(targetPanel, "YesButton")),
                ("noButton", Child<UnityEngine.UI.Button>(targetPanel, "NoButton")), ("targetText", Child<UnityEngine.UI.Text>(targetPanel, "TargetText")));
            GameObject settings = Make("ForestSettings");
            // The settings object is reparented with worldPositionStays false, so it keeps its
            // local values rather than its world position. It starts hidden.
            var procgen = Add<ProcgenEditor>(Make("ProcgenEditor"), ("mainObj", settings));
            settings.transform.SetParent(procgen.transform, false);
            settings.SetActive(false);
            // The names come from reflection: every non-public instance field of ProcgenEditor
            // whose declared type is exactly Slider or Text. A new field of either type joins the
            // list by itself, while public fields and fields of derived types do not.
            Own(procgen, settings, typeof(ProcgenEditor).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(UnityEngine.UI.Slider) || f.FieldType == typeof(UnityEngine.UI.Text)).Select(f => f.Name).ToArray());
            // WorldBuilder is looked up in the scene instead of being kept from its Add call. It
            // gets its procgenEditor only now, after both objects exist.
            Set(Object.FindObjectOfType<WorldBuilder>(), "procgenEditor", procgen);
            GameObject toast = Make("ToastMessage");
            Add<ToastMessage>(toast, ("messageText", Add<TMPro.TextMeshProUGUI>(toast)));
        }

        /// <summary>
        /// Makes a child named name under parent, adds a T to it and returns that component, so
        /// whole control trees can be built inline as member values.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component => Add<T>(Make(name, parent));

        // The AI sprite dialog with its controls, and one input image per pool type, named as the
        // pipeline data names them.
        static SpriteGenerateDialog SpriteGenerateDialog(string[] types)
        {
            GameObject d = Make("SpriteGenerateDialog");
            var models = Child<TMPro.TMP_Dropdown>(d, "ModelDropdown");
            foreach (string model in new[] { "Elneno Model", "Colour Changer", "Tile (Replace)" }) models.options.Add(new TMPro.TMP_Dropdown.OptionData(model));
            // Inputs are built index by index. For i = 1, Name is "Grass", Type is "grass", the
            // sprite is a blank one named grass, and the URL ends in grass_0.png.
            var inputs = new InputImageObj[types.Length];
            for (int i = 0; i < types.Length; i++)
                inputs[i] = new InputImageObj { Name = forestProps[i], Type = types[i], InputImage = BlankSprite(types[i]), URL = "https://cdn.example/attachments/" + types[i] + "_0.png" };
            var dialog = Wire(Add<SpriteGenerateDialog>(d, ("backButton", Child<UnityEngine.UI.Button>(d, "BackButton")), ("nextButton", Child<UnityEngine.UI.Button>(d, "NextButton")),
                ("currentText", Child<UnityEngine.UI.Text>(d, "CurrentText")), ("buttonLocation", Make("PoolButtons", d).transform),
                ("promptInput", Child<TMPro.TMP_InputField>(d, "PromptInput")), ("multiSelectToggle", Child<UnityEngine.UI.Toggle>(d, "MultiSelectToggle")),
                ("aiUrlDropdown", models), ("ShowGeneratedPromptToggle", Child<UnityEngine.UI.Toggle>(d, "ShowPromptToggle")),
                ("inputImage", Child<UnityEngine.UI.Image>(d, "InputImage")), ("outputImage", Child<UnityEngine.UI.Image>(d, "OutputImage")),
                ("inputImagesDropdown", Child<TMPro.TMP_Dropdown>(d, "InputImagesDropdown")), ("generateButton", Child<UnityEngine.UI.Button>(d, "GenerateButton")),
                ("secondaryInputText", Child<TMPro.TextMeshProUGUI>(d, "SecondaryInputText")), ("outputText", Child<TMPro.TextMeshProUGUI>(d, "OutputText")),
                ("undoButton", Child<UnityEngine.UI.Button>(d, "UndoButton")), ("redoButton", Child<UnityEngine.UI.Button>(d, "RedoButton")),
                ("generateDescriptionButton", Child<UnityEngine.UI.Button>(d, "DescriptionButton")), ("inputImages", inputs)));
            // aiENableToggle is set by direct assignment after Add, rather than as a named member
            // value, and it starts switched on.
            dialog.aiENableToggle = Child<UnityEngine.UI.Toggle>(d, "AIToggle");
            dialog.aiENableToggle.isOn = true;
            return dialog;
        }

        // The collider editor panel: the sprite with its collider box where a drag resizes it, the
        // name field, and its save, close and delete buttons.
        static ColliderEditor ColliderEditor()
        {
            // The panel sits inside a new ColliderEditor object, which carries the component. The
            // Image and the BoxCollider2D share the ColliderImage child.
            GameObject panel = Make("ColliderPanel", Make("ColliderEditor"));
            GameObject box = Make("ColliderImage", panel);
            box.transform.position = new Vector3(1700, 200, 0);
            var editor = Add<ColliderEditor>(panel.transform.parent.gameObject, ("mainPanel", panel), ("spriteImg", Add<UnityEngine.UI.Image>(box)),
                ("imgCollider", Add<BoxCollider2D>(box)), ("colliderVisualizer", Child<RectTransform>(panel, "ColliderVisualizer")),
                ("nameInputField", Child<TMPro.TMP_InputField>(panel, "NameInput")), ("deleteButton", Child<UnityEngine.UI.Button>(panel, "DeleteButton")));
            // Save and Close are hooked up only after the component exists, since their listeners
            // point at its methods. The delete button is passed in as a member instead.
            Child<UnityEngine.UI.Button>(panel, "SaveButton").onClick.AddListener(editor.Save);
            Child<UnityEngine.UI.Button>(panel, "CloseButton").onClick.AddListener(editor.Close);
            panel.SetActive(false);
            return editor;
        }

        // The prefabs and tiles the forest's data names, with blank art.
        static void RegisterForestAssets()
        {
            // Only Forest/Tilemap is checked, as the sign that this block has already run.
            if (Resources.Load("Forest/Tilemap") != null) return;
            EngineLoop.Deferred(() =>
            {
                for (int i = 0; i < forestProps.Length; i++) Resources.Register("Forest/Props/" + forestProps[i], Prop(forestProps[i], forestTypes[i]));
                Resources.Register("Forest/Props/Custom", Prop("Custom", "Custom"));
                GameObject tilemap = Make("Tilemap");
                Add<Tilemap>(tilemap);
                Add<TilemapRenderer>(tilemap);
                EngineLoop.MakeAsset(tilemap);
                Resources.Register("Forest/Tilemap", tilemap);
                // Each ground kind gets two tiles. For example, Grass gives Forest/Tiles/Grass
                // with a blank tile named grass, and Forest/Tiles/GrassCollider with one named
                // grass_collider.
                foreach (string name in new[] { "Grass", "Dirt", "Water" })
                {
                    Resources.Register("Forest/Tiles/" + name, BlankTile(name.ToLower()));
                    Resources.Register("Forest/Tiles/" + name + "Collider", BlankTile(name.ToLower() + "_collider"));
                }
            });
        }

        /// <summary>
        /// The prop carries its type key as its tag and a solid 0.16 by 0.16 box on itself. A
        /// second box of the same size sits on a Trigger child; as a trigger, it reports overlaps
        /// without blocking movement.
        /// </summary>
        static GameObject Prop(string name, string type)
        {
            GameObject prop = Make(name);
            prop.tag = type;
            Add<SpriteRenderer>(prop).sprite = name == "Custom" ? null : BlankSprite(name);
            Add<BoxCollider2D>(prop, ("size", new Vector2(0.16f, 0.16f)));
            Add<BoxCollider2D>(Make("Trigger", prop), ("isTrigger", true), ("size", new Vector2(0.16f, 0.16f)));
            Add<Prop>(prop);
            EngineLoop.MakeAsset(prop);
            return prop;
        }

        /// <summary>
        /// The camera, health bar and hand are built as children of the player. The pet, sword and
        /// minimap camera are separate assets that the player's components only reference.
        /// </summary>
        static GameObject PlayerPrefab()
        {
            GameObject player = Make("Player");
            player.tag = "Player";
            Add<SpriteRenderer>(player).sprite = BlankSprite("player");
            Add<Rigidbody2D>(player);
            Add<BoxCollider2D>(player);
            GameObject playerCamera = Make("PlayerCamera", player);
            Add<Camera>(playerCamera).orthographicSize = 2;
            GameObject pet = Make("Pet");
            Add<SpriteRenderer>(pet).sprite = BlankSprite("pet");
            Add<Rigidbody2D>(pet);
            Wire(Add<Animal>(pet));
            EngineLoop.MakeAsset(pet);
            GameObject healthBar = Make("HealthBar", player);
            Add<HealthBar>(healthBar, ("fill", Make("Fill", healthBar).transform));
            GameObject miniMapCamera = Make("MiniMapCamera");
            Add<Camera>(miniMapCamera);
            EngineLoop.MakeAsset(miniMapCamera);
            Add<SpriteChanger>(player);
            Add<PlayerVitals>(player);
            Add<PlayerController>(player, ("playerCamera", playerCamera.GetComponent<Camera>()));
            GameObject sword = Make("Sword");
            Add<SpriteRenderer>(sword).sprite = BlankSprite("sword");
            Wire(Add<Weapon>(sword));
            EngineLoop.MakeAsset(sword);
            // The inventory starts with one item, id 1, whose prefab is the sword asset, and the
            // Hand child is passed as spawnLocaiton.
            Add<PlayerInventory>(player, ("items", new[] { new PlayerInventory.InventoryItem { itemId = 1, prefab = sword } }),
                ("spawnLocaiton", Make("Hand", player).transform));
            Add<SyncEditing>(player);
            Wire(Add<Player>(player, ("miniMapCameraObject", miniMapCamera), ("petPrefab", pet)));
            // After every component is added, Wire runs on each MonoBehaviour of the player and
            // its children. This reaches components added above without Wire, and it reaches
            // Player a second time.
            foreach (MonoBehaviour c in player.GetComponentsInChildren<MonoBehaviour>()) Wire(c);
            EngineLoop.MakeAsset(player);
            return player;
        }
    }
}
