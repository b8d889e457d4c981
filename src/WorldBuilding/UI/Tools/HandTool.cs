/*
 * Pans the grid by whole cells while dragging, broadcasting each integer step through the global
 * grid-moved event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Helpers.Events;
using Extensions;

namespace WorldBuilding.UI.Tools
{
    public class HandTool : BaseWorldBuildingTool
    {
        [SerializeField]
        private float moveSpeedMultiplier = 0.01f;

        private Vector2 _accumulatedOffset;

        public override void OnDrag(PointerEventData pointerEventData)
        {
            base.OnDrag(pointerEventData);

            Vector2 deltaPosition = pointerEventData.delta * moveSpeedMultiplier;

            // Only the whole part is sent. The fraction left after subtracting it carries into the
            // next drag event, and OnEndDrag discards it so one drag's remainder cannot move the
            // next.
            _accumulatedOffset += deltaPosition;
            Vector2Int roundedOffset = _accumulatedOffset.RoundToVector2Int();
            _accumulatedOffset -= roundedOffset;

            GlobalEventsHelper.InvokeOnWorldBuildingGridMoved(roundedOffset);
        }

        public override void OnEndDrag(PointerEventData pointerEventData)
        {
            base.OnEndDrag(pointerEventData);

            _accumulatedOffset = Vector2.zero;
        }
    }
}
