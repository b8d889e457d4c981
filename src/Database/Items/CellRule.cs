/*
 * A single neighbour test: it looks at the cell at a fixed offset from the given cell and checks
 * whether that cell's sprite addressable equals the sprite addressable of any item in the given
 * table.
 */
using System;
using System.Linq;
using Database.Abstract;
using Newtonsoft.Json;
using WorldBuilding;
using UnityEngine;

namespace Database.Items
{
    [Serializable]
    public class CellRule
    {
        [JsonProperty(PropertyName = "O")] public Vector2 Offset;

        public bool MatchesPositiveRule(WorldGridModel grid, WorldCellModel cell,
            BaseTable<CellItem> itemsTable)
        {
            // Example: a cell at (3, 4) with Offset (1, 0) inspects the cell at (4, 4), and an
            // Offset of (0, -1) inspects (3, 3).
            var neighbourPosition = (Vector2) cell.Positionable.Position + Offset;
            var neighbour = grid.GetCellAtPosition(neighbourPosition);

            // If neighbour cell is empty - rule not matched
            if (neighbour == null)
                return false;
            
            // Only sprite addressable strings are compared, ordinally, so an empty table fails
            // every positive rule and passes every negative one.
            var isAnyItemMatched =
                itemsTable.Items.Any(item => string.Equals(item.SpriteAddressable, neighbour.SpriteHolder.SpriteAddressable));

            return isAnyItemMatched;
        }
        
        public bool MatchesNegativeRule(WorldGridModel grid, WorldCellModel cell,
            BaseTable<CellItem> itemsTable)
        {
            var neighbourPosition = (Vector2)cell.Positionable.Position + Offset;
            var neighbour = grid.GetCellAtPosition(neighbourPosition);
            
            // If neighbour cell is empty - negative rule is satisfied
            if (neighbour == null)
                return true;

            var isAnyItemMatched =
                itemsTable.Items.Any(item => string.Equals(item.SpriteAddressable, neighbour.SpriteHolder.SpriteAddressable));

            return !isAnyItemMatched;
        }
    }
}
