/*
 * Erases clicked cells. Cells flagged DestroysOnErase are removed from the grid data; other cells
 * only lose their sprite. While the tool is active, the raycast colliders of empty cells are
 * turned off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Extensions;

namespace WorldBuilding.UI.Tools
{
    public class EraserTool : BaseWorldBuildingTool
    {
        public override void ManageClickedCell(WorldCellView cellView)
        {
            base.ManageClickedCell(cellView);

            var destroysOnErase = cellView.Data.DestroysOnErase;

            if (destroysOnErase)
            {
                GridView.Data.RemoveCell(cellView.Data);
            }
            else
            {
                cellView.Data.SpriteHolder.Clear();
            }

            // Disabled in both cases, so the erased cell is no longer hit by later raycasts.
            cellView.EnableRaycastCollider(false);
        }

        protected override void OnSelected()
        {
            base.OnSelected();

            GridView.EnableRaycastCollidersForEmptyCells(false);
        }

        protected override void OnUnselected()
        {
            base.OnUnselected();

            GridView.EnableRaycastCollidersForEmptyCells(true);
        }
    }
}
