/*
 * Moves a clicked cell by dragging it. A click selects the cell, broadcasts it, and records where
 * on the cell the cursor was. Drag events then set the cell's position: grid-locked cells snap to
 * whole coordinates, and free cells keep that same cursor offset. Ending the drag restores the
 * cell's sorting order and clears the selection, and deselecting the tool also broadcasts that
 * nothing is selected.
 */
using Extensions;
using Helpers.Events;
using UI.SpriteDisplayers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WorldBuilding.UI.Tools
{
    public class SelectTool : BaseWorldBuildingTool
    {
        private WorldCellModel _worldCellModel;
        /// <summary>
        /// Cursor position minus the cell position at click time, so a free cell does not jump its
        /// origin to the cursor when dragged.
        /// </summary>
        private Vector3 _offsetToTileCenter;
        /// <summary>
        /// Sorting order from before selection, written back when the cell is released.
        /// </summary>
        private int _originalSortingOrder;

        public override void ManageClickedCell(WorldCellView cellView)
        {
            base.ManageClickedCell(cellView);

            SetSelectedCell(cellView.Data);

            var worldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _offsetToTileCenter = worldMousePosition - _worldCellModel.Positionable.Position.ToVector3();
        }

        private void SetSelectedCell(WorldCellModel cellModel)
        {
            _worldCellModel?.SpriteHolder.SetSortingOrder(_originalSortingOrder);
            _worldCellModel?.Selectable.SetIsSelected(false);
            _worldCellModel = cellModel;

            if (_worldCellModel != null)
            {
                _worldCellModel.Selectable.SetIsSelected(true);
                _originalSortingOrder = _worldCellModel.SpriteHolder.SortingOrder;

                if (_worldCellModel.Positionable.IsGridLocked)
                {
                    // While selected, a grid-locked cell draws one order above its original value,
                    // so it renders above cells still at that order.
                    _worldCellModel.SpriteHolder.SetSortingOrder(_originalSortingOrder + 1);
                }

                GlobalEventsHelper.InvokeOnWorldItemSelected(cellModel);
            }
        }

        public override void OnBeginDrag(PointerEventData pointerEventData)
        {
            base.OnBeginDrag(pointerEventData);

            CanHighlightCells = false;
            SetCurrentHighlightedCellModel(_worldCellModel);
        }

        public override void OnDrag(PointerEventData pointerEventData)
        {
            base.OnDrag(pointerEventData);
            MoveSelectedCell(pointerEventData);
        }

        private void MoveSelectedCell(PointerEventData pointerEventData)
        {
            if (_worldCellModel == null)
            {
                return;
            }

            if (_worldCellModel.Positionable.IsGridLocked)
            {
                // The cursor's world point is rounded to whole coordinates, so the offset recorded
                // on click is ignored for locked cells.
                var currentPosition = Camera.main.ScreenToWorldPoint(pointerEventData.position).ToVector2XY();
                _worldCellModel.Positionable.SetPosition(currentPosition.RoundToVector2Int());
            }
            else
            {
                var worldMousePosition = Camera.main.ScreenToWorldPoint(pointerEventData.position);
                var position = worldMousePosition - _offsetToTileCenter;

                _worldCellModel.Positionable.SetPosition(position);
            }
        }

        public override void OnEndDrag(PointerEventData pointerEventData)
        {
            base.OnEndDrag(pointerEventData);

            _offsetToTileCenter = Vector2.zero;
            _worldCellModel?.SpriteHolder.SetSortingOrder(_originalSortingOrder);
            SetCurrentHighlightedCellModel(null);
            SetSelectedCell(null);
            CanHighlightCells = true;
        }

        protected override void OnUnselected()
        {
            base.OnUnselected();

            SetSelectedCell(null);
            GlobalEventsHelper.InvokeOnWorldItemUnselected();
        }
    }
}
