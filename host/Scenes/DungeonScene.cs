// The `Dungeon` scene: the network manager and the player prefab, the dungeon map generator with its
// tilemaps, groups, sprite prefabs and dungeon data (blank art), the data services' clients and the
// editor, as in the forest.
using System.Reflection;
using DungeonProcGen;
using DungeonProcGen.Generate;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// Builds the Dungeon scene in order: game manager, event system and camera, the services'
        /// objects, the dungeon data, the map generator and the editor UI.
        /// </summary>
        static void Dungeon()
        {
            Add<GameManager>(Make("GameManager"), ("playerPrefab", PlayerPrefab()));
            Add<EventSystem>(Make("EventSystem"));
            MainCamera(new Vector3(3.2f, -3.2f, -10), 5);

            Add<SceneBiomeInfo>(Make("SceneBiomeInfo"));
            Add<AIDB>(Make("AIDB"));
            // The semantic database gets no forest objects and five dungeon object names.
            Add<SemanticDB>(Make("SemanticDB"), ("forestObjects", new string[0]), ("dungeonObjects", new[] { "tile", "chair", "gold", "shield", "sword" }));
            Wire(Add<PipelineRequester>(Make("PipelineRequester"), ("initializeIt", false)));

            var data = (DungeonData)ScriptableObject.CreateInstance(typeof(DungeonData));
            Set(data, "seed", "dungeon");
            Set(data, "tileSize", 0.16f);
            foreach (FieldInfo f in typeof(DungeonData).GetFields())
            {
                // Each public Tile field of DungeonData gets a blank tile named after the field
                // without "Tile", e.g. a field floorTile gives floor; each Sprite field gets a
                // blank sprite of its own name.
                if (f.FieldType == typeof(Tile)) f.SetValue(data, BlankTile(f.Name.Replace("Tile", "")));
                else if (f.FieldType == typeof(Sprite)) f.SetValue(data, BlankSprite(f.Name));
            }
            GameObject generator = Make("DungeonMapGenerator");
            // The tilemaps, sprite prefabs and data given here stay, since Wire fills only fields
            // still empty; Ground and Walls are children of the generator object.
            Wire(Add<DungeonMapGenerator>(generator, ("dungeonData", data),
                ("groundTilemap", Add<Tilemap>(Make("Ground", generator))), ("wallsTilemap", Add<Tilemap>(Make("Walls", generator))),
                ("propSprite", SpritePrefab("Prop")), ("monsterSprite", SpritePrefab("Monster"))));

            GameObject editItem = Make("EditItem");
            Wire(Add<EditItemObject>(editItem));
            Add<Button>(editItem);
            EngineLoop.MakeAsset(editItem);
            GameObject selectTool = Make("SelectTool");
            Add<Image>(selectTool);
            GameObject editingUI = Make("EditingUI");
            Wire(Add<EditingUI>(editingUI, ("editItemPrefab", editItem), ("selectToolButton", Add<Button>(selectTool)),
                ("editItemLocationTiles", Make("Tiles", editingUI).transform), ("editItemLocationProps", Make("Props", editingUI).transform),
                ("tileSprites", new[] { BlankSprite("grass"), BlankSprite("dirt"), BlankSprite("water") })));
            Wire(Add<MouseEditor>(Make("MouseEditor")));
            var modeSwitcher = Wire(Add<ModeSwitcher>(Make("ModeSwitcher")));
            // The EditMode object's button calls SetEditMode, so "click EditMode" switches the
            // mode from the command line.
            Add<Button>(Make("EditMode")).onClick.AddListener(modeSwitcher.SetEditMode);
        }

        /// <summary>
        /// A named object with only a SpriteRenderer, marked as an asset by MakeAsset.
        /// </summary>
        static GameObject SpritePrefab(string name)
        {
            GameObject go = Make(name);
            Add<SpriteRenderer>(go);
            EngineLoop.MakeAsset(go);
            return go;
        }
    }
}
