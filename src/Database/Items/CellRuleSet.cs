/*
 * Pairs a sprite with neighbour rules; a cell qualifies only when every positive rule matches and
 * no negative rule's offset holds a listed sprite.
 */
using System;
using Database.Abstract;
using Newtonsoft.Json;
using WorldBuilding;

namespace Database.Items
{
    [Serializable]
    public class CellRuleSet
    {
        [JsonProperty(PropertyName = "SA")] public string SpriteAddressable;

        [JsonProperty(PropertyName = "PR")] public CellRule[] PositiveRules;
        
        [JsonProperty(PropertyName = "NR")] public CellRule[] NegativeRules;

        public bool MatchesRuleSet(WorldGridModel grid, WorldCellModel cell, BaseTable<CellItem> itemsTable)
        {
            // Stops at the first failing rule. Empty arrays pass, so a set with no rules matches
            // every cell, but a null array throws.
            foreach (var rule in PositiveRules)
            {
                var isRuleMatched = rule.MatchesPositiveRule(grid, cell, itemsTable);

                if (!isRuleMatched)
                {
                    return false;
                }
            }

            foreach (var rule in NegativeRules)
            {
                var isRuleMatched = rule.MatchesNegativeRule(grid, cell, itemsTable);

                if (!isRuleMatched)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
