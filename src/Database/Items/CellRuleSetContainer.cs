/*
 * Chooses a sprite for a cell by trying its rule sets in array order and taking the first that
 * matches, falling back to the default sprite.
 */
using System;
using Database.Abstract;
using Newtonsoft.Json;
using WorldBuilding;

namespace Database.Items
{
    [Serializable]
    public class CellRuleSetContainer : BaseTableItem
    {
        [JsonProperty(PropertyName = "DSA")] public string DefaultSpriteAddressable;

        /// <summary>
        /// Serialized under the name RuleSet. Order matters: put specific sets before general ones,
        /// because a set with no rules matches every cell and hides every set after it.
        /// </summary>
        [JsonProperty] public CellRuleSet[] RuleSet;

        public string GetSpriteAddressableForCell(WorldGridModel grid, WorldCellModel cell,
            BaseTable<CellItem> itemsTable)
        {
            var ruleSet = this.GetMatchedRuleSet(grid, cell, itemsTable);

            if (ruleSet != null)
            {
                return ruleSet.SpriteAddressable;
            }

            return DefaultSpriteAddressable;
            
        }

        public CellRuleSet GetMatchedRuleSet(WorldGridModel grid, WorldCellModel cell, BaseTable<CellItem> itemsTable)
        {
            for (var ruleSetIndex = 0; ruleSetIndex < RuleSet.Length;ruleSetIndex++)
            {
                var isRuleMatched = RuleSet[ruleSetIndex].MatchesRuleSet(grid, cell, itemsTable);

                if (isRuleMatched)
                {
                    return RuleSet[ruleSetIndex];
                }
            }

            return null;
        }
    }
}
