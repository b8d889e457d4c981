/*
 * Concrete table of CellRuleSetContainer rows, loaded and saved like the item tables.
 */
using Database.Abstract;
using Database.Items;
using System;

namespace Database.Tables
{
    [Serializable]
    public class CellRuleSetsTable : BaseTable<CellRuleSetContainer>
    {
        public CellRuleSetsTable() : base()
        {
        }
    }
}
