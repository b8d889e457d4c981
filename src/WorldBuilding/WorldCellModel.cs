/*
 * Data for one placed world cell: position, sprite, scale, rotation, flip, two collider settings
 * and runtime flags. Each property lives in its own small object and is serialized by Json.NET
 * under a one- or two-letter key to keep saves compact; flags and selection state are marked
 * JsonIgnore and are not written. The constructor fills position, sprite and collider data, while
 * scale, rotation and flip start from their own defaults.
 */
using System;
using Extensions;
using Newtonsoft.Json;
using UnityEngine;

namespace WorldBuilding
{
    [Serializable]
    public class WorldCellModel : IWorldPlaceable, IPositionable, ISpriteHolder, IScalable, IRotateable, IFlippable
    {
        /// <summary>
        /// These short JSON names are the saved format; renaming them stops older saves from
        /// supplying these values.
        /// </summary>
        [JsonProperty(PropertyName = "PC")] public CellColliderData PlayerCollider { get; private set; }
        [JsonProperty(PropertyName = "RC")] public CellColliderData RaycastCollider { get; private set; }
        /// <summary>
        /// Not written to JSON, so their values never come from a saved world.
        /// </summary>
        [JsonIgnore] public bool DestroysOnErase { get; private set; }
        [JsonIgnore] public bool PreventsPropsPlacement { get; private set; }
        [JsonIgnore] public bool CanBeUsedForSpawning { get; private set; }
        /// <summary>
        /// Fields rather than properties, holding runtime selection and highlight state only.
        /// </summary>
        [JsonIgnore] public Selectable Selectable = new Selectable();
        [JsonIgnore] public Selectable Highlightable = new Selectable();

        [JsonProperty(PropertyName = "S")]
        public Scalable Scalable { get; private set; } = new Scalable();

        [JsonProperty(PropertyName = "P")]
        public Positionable Positionable { get; private set; } = new Positionable();

        [JsonProperty(PropertyName = "SH")]
        public SpriteHolder SpriteHolder { get; private set; } = new SpriteHolder();

        [JsonProperty(PropertyName = "R")]
        public Rotateable Rotateable { get; private set; } = new Rotateable();

        [JsonProperty(PropertyName = "F")]
        public Flippable Flippable { get; private set; } = new Flippable();

        public WorldCellModel(Vector2 position, string spriteAddressable,
            CellColliderData playerCollider, CellColliderData raycastCollider,
            int sortingOrder, bool isGridLocked,
            bool destroysOnErase, bool canBeUsedForSpawning)
        {
            Positionable.SetPosition(position);
            Positionable.SetIsGridLocked(isGridLocked);
            SpriteHolder.SetSpriteAddressable(spriteAddressable);
            SpriteHolder.SetSortingOrder(sortingOrder);
            DestroysOnErase = destroysOnErase;
            // Stores the DeepCopy results rather than the objects passed in.
            PlayerCollider = playerCollider.DeepCopy();
            RaycastCollider = raycastCollider.DeepCopy();
            CanBeUsedForSpawning = canBeUsedForSpawning;
        }

        public void SetPreventsPropsPlacement(bool value)
        {
            PreventsPropsPlacement = value;
        }

        public void SetCanBeUsedForSpawning(bool value)
        {
            CanBeUsedForSpawning = value;
        }
    }
}
