/*
 * Rotates a clicked cell in rotationStep increments when the pointer is dragged sideways. A click
 * marks the cell selected. Each drag event turns accumulated horizontal pointer movement into
 * whole steps. Ending the drag or deselecting the tool releases the cell, so every rotation starts
 * with a click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Extensions;

namespace WorldBuilding.UI.Tools
{
    public class RotateTool : BaseWorldBuildingTool
    {
        [SerializeField]
        private float rotationStep = 90f;
        [SerializeField]
        private float moveSpeedMultiplier = 0.03f;

        private WorldCellModel _currentCellModel;

        private Vector2 _accumulatedOffset;

        public override void ManageClickedCell(WorldCellView cellView)
        {
            base.ManageClickedCell(cellView);

            UnselectCurrentItem();

            _currentCellModel = cellView.Data;
            _currentCellModel.Selectable.SetIsSelected(true);
        }

        public override void OnBeginDrag(PointerEventData pointerEventData)
        {
            base.OnBeginDrag(pointerEventData);

            CanHighlightCells = false;
        }

        public override void OnDrag(PointerEventData pointerEventData)
        {
            base.OnDrag(pointerEventData);

            // Dragging without a clicked cell only pauses hover highlighting until the drag ends.
            if (_currentCellModel == null)
            {
                return;
            }

            Vector2 deltaPosition = pointerEventData.delta * moveSpeedMultiplier;

            _accumulatedOffset += deltaPosition;
            Vector2Int roundedOffset = _accumulatedOffset.RoundToVector2Int();
            _accumulatedOffset -= roundedOffset;

            float currentRotation = _currentCellModel.Rotateable.RotationEuler;
            // Only x counts. At the default 0.03 multiplier, about 100 pixels of horizontal
            // movement add up to 3 whole units, which turn the cell by 3 × 90 = 270 degrees over
            // the drag.
            float targetRotation = currentRotation + (roundedOffset.x * rotationStep);
            _currentCellModel.Rotateable.SetRotationEuler(targetRotation);
        }

        public override void OnEndDrag(PointerEventData pointerEventData)
        {
            base.OnEndDrag(pointerEventData);

            SetCurrentHighlightedCellModel(null);
            UnselectCurrentItem();
            CanHighlightCells = true;
        }

        protected override void OnUnselected()
        {
            base.OnUnselected();

            UnselectCurrentItem();
        }

        private void UnselectCurrentItem()
        {
            _currentCellModel?.Selectable.SetIsSelected(false);
            _currentCellModel = null;
        }
    }
}
