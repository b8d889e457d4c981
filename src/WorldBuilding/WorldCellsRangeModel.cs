/*
 * Copies the given cells into a new list, so later adds or removes leave the caller's array alone.
 */
using System.Collections.Generic;
using System.Linq;

namespace WorldBuilding
{
    public class WorldCellsRangeModel
    {
        public List<WorldCellModel> Cells { get; private set; }

        public WorldCellsRangeModel(params WorldCellModel[] cells)
        {
            Cells = cells.ToList();
        }
    }
}
