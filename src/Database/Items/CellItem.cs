/*
 * A placeable cell entry: the addressable key of its sprite, collider data for the player and for
 * raycasts, and whether the cell may be used for spawning.
 */
using Database.Abstract;
using Newtonsoft.Json;
using System;

namespace Database.Items
{
    [Serializable]
    public class CellItem : BaseTableItem
    {
        /// <summary>
        /// The short JSON names are what stored files contain; changing them breaks loading of
        /// existing tables, while renaming the field itself does not.
        /// </summary>
        [JsonProperty(PropertyName = "SA")] public string SpriteAddressable;

        [JsonProperty(PropertyName = "PC")] public CellColliderData PlayerCollider;

        [JsonProperty(PropertyName = "RC")] public CellColliderData RaycastCollider;
        
        [JsonProperty(PropertyName = "CFS")] public bool CanBeUsedForSpawning;
        
        // Parameterless constructor is necessary for json serialization
        public CellItem()
        {
        }

        public CellItem(string spriteAddressable, CellColliderData playerCollider, CellColliderData raycastCollider, bool canBeUsedForSpawning)
        {
            SpriteAddressable = spriteAddressable;

            PlayerCollider = playerCollider;

            RaycastCollider = raycastCollider;

            CanBeUsedForSpawning = canBeUsedForSpawning;
        }
    }
}
