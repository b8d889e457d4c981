/*
 * Holds static events that let the editor's tools talk without holding references to each other.
 * One part calls an Invoke method, and every subscribed handler then runs at once, in subscription
 * order, on the caller's thread. Each Invoke method only raises its matching event through a
 * null-conditional call, so raising an event with no subscribers does nothing. The events are
 * static and live for the whole session, so a subscriber that is destroyed must unsubscribe, or
 * its handler stays registered and keeps running. Pairs such as selected and unselected share no
 * state here; keeping them balanced is up to the callers.
 */
using Database.Items;
using UI;
using UnityEngine;
using WorldBuilding;

namespace Helpers.Events
{
    public static class GlobalEventsHelper
    {
        public static event System.Action<WorldCellsRangeModel> OnWorldBuildingCellsRangeSelectedEvent;

        public static event System.Action OnWorldBuildingCellsRangeUnselectedEvent;
        
        public static event System.Action<WorldCellModel> OnWorldItemSelectedEvent;

        public static event System.Action OnWorldItemUnselectedEvent;
        
        public static event System.Action<Vector2Int> OnWorldBuildingGridMovedEvent;

        public static event System.Action OnObjectsCollectionSelectedEvent;

        public static event System.Action OnObjectsCollectionUnselectedEvent;

        public static event System.Action<PhantomCursorFollowerModel> OnShowPhantomCursorFollowerEvent;
        
        public static event System.Action OnHidePhantomCursorFollowerEvent;

        public static event System.Action<CellItem> OnObjectToPlaceSelectedEvent;

        public static event System.Action OnOpenLoadWorldPanelEvent;

        public static event System.Action OnOpenAIUIEvent;

        public static event System.Action<WorldGridModel> OnWorldToLoadConfirmedEvent;

        /// <summary>
        /// Carries the new lock state rather than a toggle, so subscribers can set it directly.
        /// </summary>
        public static event System.Action<bool> OnObjectPlacementToolGridLockChangedEvent;

        /// <summary>
        /// Carries the CellItem used for the replacement; which cells are affected is decided by
        /// the subscribers.
        /// </summary>
        public static event System.Action<CellItem> OnMassReplacementCommandIssuedEvent;

        public static event System.Action OnUploadAssetCommandIssuedEvent;

        public static event System.Action OnRemoveCurrentHighlightedCellEvent;

        public static void InvokeOnWorldItemSelected(WorldCellModel cellModel)
        {
            OnWorldItemSelectedEvent?.Invoke(cellModel);
        }
        
        public static void InvokeOnWorldItemUnselected()
        {
            OnWorldItemUnselectedEvent?.Invoke();
        }

        public static void InvokeOnWorldBuildingCellsRangeSelected(WorldCellsRangeModel worldCellsRangeModel)
        {
            OnWorldBuildingCellsRangeSelectedEvent?.Invoke(worldCellsRangeModel);
        }

        public static void InvokeOnWorldBuildingCellsRangeUnselected()
        {
            OnWorldBuildingCellsRangeUnselectedEvent?.Invoke();
        }
        
        /// <summary>
        /// The argument is passed on unchanged as the Vector2Int of the grid-moved event.
        /// </summary>
        public static void InvokeOnWorldBuildingGridMoved(Vector2Int offset)
        {
            OnWorldBuildingGridMovedEvent?.Invoke(offset);
        }

        public static void InvokeOnObjectsCollectionSelected()
        {
            OnObjectsCollectionSelectedEvent?.Invoke();
        }

        public static void InvokeOnObjectsCollectionUnselected()
        {
            OnObjectsCollectionUnselectedEvent?.Invoke();
        }

        public static void InvokeOnShowPhantomCursorFollower(PhantomCursorFollowerModel model)
        {
            OnShowPhantomCursorFollowerEvent?.Invoke(model);
        }

        public static void InvokeOnHidePhantomCursorFollower()
        {
            OnHidePhantomCursorFollowerEvent?.Invoke();
        }

        public static void InvokeOnObjectToPlaceSelected(CellItem cellItem)
        {
            OnObjectToPlaceSelectedEvent?.Invoke(cellItem);
        }

        public static void InvokeOnOpenLoadWorldPanel()
        {
            OnOpenLoadWorldPanelEvent?.Invoke();
        }

        /// <summary>
        /// Raises OnOpenAIUIEvent; the method and event names differ, so search for both when
        /// tracing what opens it.
        /// </summary>
        public static void InvokeOnOpenAIGeneration()
        {
            OnOpenAIUIEvent?.Invoke();
        }

        public static void InvokeOnWorldToLoadConfirmed(WorldGridModel gridModel)
        {
            OnWorldToLoadConfirmedEvent?.Invoke(gridModel);
        }

        public static void InvokeOnObjectPlacementToolGridLockChanged(bool value)
        {
            OnObjectPlacementToolGridLockChangedEvent?.Invoke(value);
        }

        public static void InvokeOnMassReplacementCommandIssued(CellItem cellItem)
        {
            OnMassReplacementCommandIssuedEvent?.Invoke(cellItem);
        }

        public static void InvokeOnUploadAssetCommandIssuedEvent()
        {
            OnUploadAssetCommandIssuedEvent?.Invoke();
        }

        public static void InvokeOnRemoveCurrentHighlightedCellEvent()
        {
            OnRemoveCurrentHighlightedCellEvent?.Invoke();
        }
    }
}
