/*
 * Resizes a clicked cell when the pointer is dragged sideways, with separate speeds and limits for
 * grid-locked and free cells. A click marks the cell selected, and drag events change its scale
 * multiplier. Ending the drag or deselecting the tool releases the cell. Hover highlighting is
 * paused for the duration of a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Extensions;
using Helpers.Events;

namespace WorldBuilding.UI.Tools
{
    public class ScaleTool : BaseWorldBuildingTool
    {
        [SerializeField]
        private float gridLockTargetMoveSpeedMultiplier = 0.01f;
        [SerializeField]
        private float notGridLockTargetMoveSpeedMultiplier = 0.01f;
        [SerializeField]
        private float notGridLockMinimumScale = 0.5f;
        [SerializeField]
        private float notGridLockMaximumScale = 32f;
        [SerializeField]
        private float gridLockMinimumScale = 1f;
        [SerializeField]
        private float gridLockMaximumScale = 32f;

        private WorldCellModel _currentCellModel;
        /// <summary>
        /// Carries the fractional part of grid-locked scaling between drag events; free scaling
        /// does not use it.
        /// </summary>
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

            if (_currentCellModel == null)
            {
                return;
            }

            float newScaleMultiplier;

            // Grid-locked cells change scale in whole steps. At the default 0.01 multiplier, 100
            // pixels of horizontal movement accumulate to 1 and add 1 to the multiplier, and the
            // result is clamped to the range 1 to 32.
            if (_currentCellModel.Positionable.IsGridLocked)
            {
                Vector2 deltaPosition = pointerEventData.delta * gridLockTargetMoveSpeedMultiplier;

                _accumulatedOffset += deltaPosition;
                Vector2Int roundedOffset = _accumulatedOffset.RoundToVector2Int();
                _accumulatedOffset -= roundedOffset;

                float currentScaleMultiplier = _currentCellModel.Scalable.ScaleMultiplier;
                newScaleMultiplier = currentScaleMultiplier + roundedOffset.x;

                newScaleMultiplier = Mathf.Clamp(newScaleMultiplier, gridLockMinimumScale, gridLockMaximumScale);
            }
            else
            {
                // Free cells scale continuously from the raw delta. Moving 50 pixels right adds
                // 0.5 at the default multiplier, and the result is clamped to the range 0.5 to 32;
                // moving left shrinks the cell.
                float currentScaleMultiplier = _currentCellModel.Scalable.ScaleMultiplier;
                newScaleMultiplier = currentScaleMultiplier + (pointerEventData.delta.x * notGridLockTargetMoveSpeedMultiplier);

                newScaleMultiplier = Mathf.Clamp(newScaleMultiplier, notGridLockMinimumScale, notGridLockMaximumScale);
            }

            _currentCellModel.Scalable.SetScaleMultiplier(newScaleMultiplier);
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
