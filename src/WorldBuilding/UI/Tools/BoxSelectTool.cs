/*
 * Selects every cell inside the rectangle dragged on screen. Starting a drag records the screen
 * point and pauses hover highlighting. Each drag event unmarks the previous box, converts both
 * corners to world space, asks the grid view for the cells in that area, stores them as a range
 * model, broadcasts that range globally and marks the cells selected. Deselecting the tool clears
 * the selected flag on the last range's cells and drops the range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Extensions;
using System.Linq;
using Helpers.Events;
using System;

namespace WorldBuilding.UI.Tools
{
    public class BoxSelectTool : BaseWorldBuildingTool
    {
        private Vector2 _beginDragPosition;
        private Vector2 _parentBasedOffset;
        private float _scaleFactor;

        /// <summary>
        /// Cells marked selected by the last drag event, kept so the next event can unmark them
        /// before it picks a new box.
        /// </summary>
        private List<WorldCellModel> _currentlySelectedCells = new List<WorldCellModel>();
        /// <summary>
        /// Starts as an empty range rather than null, so a broadcast made before the first drag
        /// carries no cells.
        /// </summary>
        private WorldCellsRangeModel _currentRangeModel = new WorldCellsRangeModel(Array.Empty<WorldCellModel>());

        private void Start()
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            Vector2 size = canvas.GetComponent<RectTransform>().rect.size;
            _parentBasedOffset = size / 2f;
            _scaleFactor = canvas.scaleFactor;
        }

        public override void OnBeginDrag(PointerEventData pointerEventData)
        {
            base.OnBeginDrag(pointerEventData);

            _beginDragPosition = pointerEventData.position;
            InvokeSelectionEvent();
            CanHighlightCells = false;
            SetCurrentHighlightedCellModel(null);
        }

        private void DeselectCurrentlySelectedCells()
        {
            for (int i = 0; i < _currentlySelectedCells.Count; i++)
            {
                _currentlySelectedCells[i].Selectable.SetIsSelected(false);
            }

            _currentlySelectedCells.Clear();
        }

        private void SelectCells(WorldCellModel[] cells)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].Selectable.SetIsSelected(true);
            }

            _currentlySelectedCells.AddRange(cells);
        }

        public override void OnDrag(PointerEventData pointerEventData)
        {
            base.OnDrag(pointerEventData);

            // The box is rebuilt from scratch on every event, so cells that have left the
            // rectangle lose their selected flag.
            DeselectCurrentlySelectedCells();

            // The start corner is stored in screen space and converted again on every event, so it
            // uses the camera as it is at that moment.
            var worldBeginDragPosition = Camera.main.ScreenToWorldPoint(_beginDragPosition);
            var worldEndDragPosition = Camera.main.ScreenToWorldPoint(pointerEventData.position);

            WorldCellView[] cellsInRange = GridView.GetCellsInArea(worldBeginDragPosition, worldEndDragPosition);
            var cellsModels = cellsInRange.Select(cell => cell.Data).ToArray();
            _currentRangeModel = new WorldCellsRangeModel(cellsModels);

            // The new range is broadcast before its cells are marked, so listeners receive the
            // current set on every drag event.
            InvokeSelectionEvent();

            SelectCells(cellsModels);
        }

        public override void OnEndDrag(PointerEventData pointerEventData)
        {
            base.OnEndDrag(pointerEventData);

            CanHighlightCells = true;
        }

        public override void InvokeSelectionEvent()
        {
            base.InvokeSelectionEvent();

            GlobalEventsHelper.InvokeOnWorldBuildingCellsRangeSelected(_currentRangeModel);
        }

        public override void InvokeUnselectionEvent()
        {
            base.InvokeUnselectionEvent();

            GlobalEventsHelper.InvokeOnWorldBuildingCellsRangeUnselected();
        }

        protected override void OnUnselected()
        {
            base.OnUnselected();

            if (_currentRangeModel == null)
            {
                return;
            }

            for (int i = 0; i < _currentRangeModel.Cells.Count; i++)
            {
                _currentRangeModel.Cells[i].Selectable.SetIsSelected(false);
            }

            _currentRangeModel = null;
        }
    }
}
