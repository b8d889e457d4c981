/*
 * Concrete table of CellItem rows that the JSON serializer can instantiate.
 */
using Database.Abstract;
using System;
using Database.Items;

namespace Database.Tables
{
    [Serializable]
    public class CellItemsTable : BaseTable<CellItem>
    {
        public CellItemsTable() : base()
        {
        }
    }
}
