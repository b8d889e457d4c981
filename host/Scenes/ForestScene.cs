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
        static readonly string[] forestProps =
            { "Tree", "Grass", "Rock", "BigRock", "Bush", "DeadTree", "Mashroom", "GrassRock", "Lilies", "DirtRock", "TallGrass", "Flower" };

        static void Forest()
        {
            RegisterForestAssets();
            Add<GameManager>(Make("GameManager"), ("playerPrefab", PlayerPrefab()));
            Add<EventSystem>(Make("EventSystem"));
            GameObject camera = Make("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(4, 4, -10);
            Add<Camera>(camera).orthographicSize = 5;

            Add<ArgumentReader>(Make("ArgumentReader"));
            Add<TestAssistant>(Make("TestAssistant"));
            Add<SceneBiomeInfo>(Make("SceneBiomeInfo"));
            Add<LevelSelector>(Make("LevelSelector"), ("currentWorldType", WorldType.Forest));
            Add<SceneSLSystem>(Make("SceneSLSystem"));
            Add<AIDB>(Make("AIDB"));
            Add<ColliderDB>(Make("ColliderDB"));
            string[] types = { "tree", "grass", "rock", "big_rock", "bush", "dead_tree", "mashroom", "grass_rock", "lilies", "dirt_rock", "tall_grass", "flower" };
            Add<SemanticDB>(Make("SemanticDB"), ("forestObjects", types), ("dungeonObjects", new[] { "tile", "chair", "gold", "shield", "sword" }));

            GameObject dialogObject = Make("SpriteGenerateDialog");
            var dialog = Wire(Add<SpriteGenerateDialog>(dialogObject));
            dialogObject.SetActive(false);
            GameObject poolButton = Make("PoolButton");
            Add<UnityEngine.UI.Button>(poolButton);
            Add<UnityEngine.UI.Text>(poolButton);
            EngineLoop.MakeAsset(poolButton);
            var pipeline = Add<PipelineRequester>(Make("PipelineRequester"), ("spriteGenerateDialog", dialog),
                ("buttonPrefab", poolButton), ("customPrefab", Resources.Load("Forest/Props/Custom")));
            Add<WorldBuilder>(Make("WorldBuilder"), ("pipeline", pipeline));

            GameObject editItem = Make("EditItem");
            Wire(Add<EditItemObject>(editItem));
            Add<UnityEngine.UI.Button>(editItem);
            EngineLoop.MakeAsset(editItem);
            GameObject playUI = Make("PlayModeUI"), editUI = Make("EditModeUI");
            var modeSwitcher = Add<ModeSwitcher>(Make("ModeSwitcher"), ("playModeUI", playUI), ("editModeUI", editUI));
            Add<UnityEngine.UI.Button>(Make("EditModeButton", playUI)).onClick.AddListener(modeSwitcher.SetEditMode);
            Add<MinimapUI>(Make("MinimapUI", playUI), ("minimumCameraValue", 1f), ("maximumCameraValue", 10f), ("incrementCameraValue", 1f));
            Own(playUI.GetComponentInChildren<MinimapUI>(), null, "increaseButton", "decreaseButton");
            GameObject editingUI = Make("EditingUI", editUI);
            Own(Add<EditingUI>(editingUI, ("editItemPrefab", editItem), ("tileSprites", new[] { BlankSprite("grass"), BlankSprite("dirt"), BlankSprite("water") }),
                ("categoryButtons", new[] { "Tile", "Tree", "Rock", "custom" }.Select(n => Add<UnityEngine.UI.Button>(Make(n, editingUI))).ToArray())), null,
                "selectToolButton", "eraserToolButton", "handToolButton", "areaSelectToolButton", "cloneStampToolButton", "maskSelectToolButton",
                "undoButton", "redoButton", "zoomInButton", "zoomOutButton", "deleteButton", "resetButton", "uploader", "massPlaceButton", "colliderButton",
                "editItemLocationTiles", "editItemLocationProps", "tileLayer", "layer1", "layer2", "layer3", "layer4", "addColliderToggle");
            Wire(editingUI.GetComponent<EditingUI>());
            var tabs = Own(Add<WorldEditTabs>(Make("WorldEditTabs", editUI)), null, "worldSettingTab", "playTab", "createTab", "generatorTab", "objectCollectionTab",
                "worldSettingPanel", "worldSettingCloseButton", "objectCollectionPanel", "objectCollectionCloseButton", "createCloseButton", "generatorPanel", "generatorCloseButton");
            var createDialog = Own(Add<ObjectCreateDialog>(Make("ObjectCreateDialog", tabs.gameObject)), null, "tileToggle", "propToggle", "mobToggle", "npcToggle", "selectButton");
            Set(tabs, "createPanel", createDialog.gameObject);
            Add<MouseEditor>(Make("MouseEditor"), ("layer1", (LayerMask)(1 << LayerMask.NameToLayer("Layer 1"))));
            Add<Raycaster>(Make("Raycaster"));
            GameObject settings = Make("ForestSettings");
            var procgen = Add<ProcgenEditor>(Make("ProcgenEditor"), ("mainObj", settings));
            settings.transform.SetParent(procgen.transform, false);
            settings.SetActive(false);
            Own(procgen, settings, typeof(ProcgenEditor).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(UnityEngine.UI.Slider) || f.FieldType == typeof(UnityEngine.UI.Text)).Select(f => f.Name).ToArray());
            Set(Object.FindObjectOfType<WorldBuilder>(), "procgenEditor", procgen);
            GameObject toast = Make("ToastMessage");
            Add<ToastMessage>(toast, ("messageText", Add<TMPro.TextMeshProUGUI>(toast)));
        }

        // The prefabs and tiles the forest's data names, with blank art.
        static void RegisterForestAssets()
        {
            if (Resources.Load("Forest/Tilemap") != null) return;
            EngineLoop.Deferred(() =>
            {
                foreach (string name in forestProps) Resources.Register("Forest/Props/" + name, Prop(name));
                Resources.Register("Forest/Props/Custom", Prop("Custom"));
                GameObject tilemap = Make("Tilemap");
                Add<Tilemap>(tilemap);
                Add<TilemapRenderer>(tilemap);
                EngineLoop.MakeAsset(tilemap);
                Resources.Register("Forest/Tilemap", tilemap);
                foreach (string name in new[] { "Grass", "Dirt", "Water" })
                {
                    Resources.Register("Forest/Tiles/" + name, BlankTile(name.ToLower()));
                    Resources.Register("Forest/Tiles/" + name + "Collider", BlankTile(name.ToLower() + "_collider"));
                }
            });
        }

        static GameObject Prop(string name)
        {
            GameObject prop = Make(name);
            prop.tag = name;
            Add<SpriteRenderer>(prop).sprite = name == "Custom" ? null : BlankSprite(name);
            Add<BoxCollider2D>(prop, ("size", new Vector2(0.16f, 0.16f)));
            Add<BoxCollider2D>(Make("Trigger", prop), ("isTrigger", true), ("size", new Vector2(0.16f, 0.16f)));
            Add<Prop>(prop);
            EngineLoop.MakeAsset(prop);
            return prop;
        }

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
            Add<PlayerInventory>(player, ("items", new[] { new PlayerInventory.InventoryItem { itemId = 1, prefab = sword } }),
                ("spawnLocaiton", Make("Hand", player).transform));
            Add<SyncEditing>(player);
            Wire(Add<Player>(player, ("miniMapCameraObject", miniMapCamera), ("petPrefab", pet)));
            foreach (MonoBehaviour c in player.GetComponentsInChildren<MonoBehaviour>()) Wire(c);
            EngineLoop.MakeAsset(player);
            return player;
        }
    }
}
