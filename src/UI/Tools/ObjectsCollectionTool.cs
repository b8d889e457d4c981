/*
 * Lets the user place the chosen CellItem into the world grid by left-clicking while the tool is
 * selected. Global events, hooked for the object's whole lifetime, track the chosen item and
 * grid-lock mode and trigger mass replacement; selection only adds or removes the per-frame click
 * check. In grid-locked mode a click overwrites the collider and sprite of the existing grid cell
 * under the cursor; otherwise it adds a new free cell at the clicked world point.
 */
using System.Linq;
using Database.Items;
using Extensions;
using Helpers;
using Helpers.Events;
using UnityEngine;
using WorldBuilding;
using WorldBuilding.UI.Tools;
using Input = UnityEngine.Input;

namespace UI.Tools
{
    public class ObjectsCollectionTool : BaseWorldBuildingTool
    {
        #region FIELDS

        private bool _isGridLocked;
        private CellItem _currentCellItem = null;

        #endregion

        #region METHODS

        private void Awake()
        {
            // Subscribed in Awake rather than on selection, so item and grid-lock changes are
            // tracked even while the tool is not selected.
            GlobalEventsHelper.OnObjectPlacementToolGridLockChangedEvent += OnObjectPlacementToolGridLockChanged;
            GlobalEventsHelper.OnObjectToPlaceSelectedEvent += OnObjectToPlaceSelected;
            GlobalEventsHelper.OnMassReplacementCommandIssuedEvent += OnMassReplacementCommandIssued;
        }

        private void OnUpdate()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Clicks are ignored whenever RaycastHelper reports that raycasting is not
                // allowed.
                if (!RaycastHelper.CanRaycast())
                {
                    return;
                }

                var currentPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition).ToVector2XY();

                if (_isGridLocked)
                {
                    currentPosition = currentPosition.RoundToVector2Int();
                }

                PlaceCurrentCellItemAtPosition(currentPosition);
            }
        }

        private void PlaceCurrentCellItemAtPosition(Vector2 position)
        {
            // Nothing is placed until an item has been chosen; unselecting the tool clears the
            // choice.
            if (_currentCellItem == null)
            {
                return;
            }

            if (_isGridLocked)
            {
                var cellUnderCursor = RaycastHelper.GetObjectBelowCursor();
                
                if (cellUnderCursor == null)
                {
                    return;
                }

                var cellView = cellUnderCursor.GetComponentInParent<WorldCellView>();

                if (cellView == null)
                {
                    return;
                }

                // Only cells that are themselves grid-locked get replaced; a free cell under the
                // cursor is left alone.
                if (!cellView.Data.Positionable.IsGridLocked)
                {
                    return;
                }
                
                cellView.Data.PlayerCollider.Set(_currentCellItem.PlayerCollider);
                cellView.Data.SpriteHolder.SetSpriteAddressable(_currentCellItem.SpriteAddressable);
            }
            else
            {
                // Free placement builds a new cell from the item's sprite key, colliders and
                // spawning flag at the unrounded click point.
                var cellModel = new WorldCellModel(position, _currentCellItem.SpriteAddressable, _currentCellItem.PlayerCollider, _currentCellItem.RaycastCollider, 1, false, true, _currentCellItem.CanBeUsedForSpawning);
                GridView.Data.AddNewCell(cellModel);
            }
        }
        
        #endregion

        #region EVENTS

        private void OnObjectToPlaceSelected(CellItem cellItem)
        {
            _currentCellItem = cellItem;

            // Cell highlighting is enabled only when an item is chosen and grid lock is on.
            CanHighlightCells = _currentCellItem != null && _isGridLocked;
        }

        private void OnObjectPlacementToolGridLockChanged(bool isGridLocked)
        {
            _isGridLocked = isGridLocked;

            // Clears the highlighted cell when the lock changes while highlighting is on.
            if (CanHighlightCells)
            {
                SetCurrentHighlightedCellModel(null);
            }
        }

        private void OnMassReplacementCommandIssued(CellItem cellItem)
        {
            // Gathers every grid-locked cell into an array first, so the loop below works on a
            // fixed set while it edits them.
            var cells = GridView.Data.Cells.Where(cell => cell.Positionable.IsGridLocked).ToArray();

            foreach (var cell in cells)
            {
                cell.PlayerCollider.Set(cellItem.PlayerCollider);
                cell.SpriteHolder.SetSpriteAddressable(cellItem.SpriteAddressable);
            }
        }
        
        private void OnDestroy()
        {
            GlobalEventsHelper.OnObjectPlacementToolGridLockChangedEvent -= OnObjectPlacementToolGridLockChanged;
            GlobalEventsHelper.OnObjectToPlaceSelectedEvent -= OnObjectToPlaceSelected;
            GlobalEventsHelper.OnMassReplacementCommandIssuedEvent -= OnMassReplacementCommandIssued;
        }

        protected override void OnSelected()
        {
            base.OnSelected();
            
            Singleton<MonoBehaviourEventsProvider>.Instance.OnUpdateEvent += OnUpdate;
            
            GlobalEventsHelper.InvokeOnObjectsCollectionSelected();
        }

        protected override void OnUnselected()
        {
            base.OnUnselected();
            
            // Clears the chosen item so reselecting the tool places nothing until a new item is
            // picked.
            _currentCellItem = null;
            
            Singleton<MonoBehaviourEventsProvider>.Instance.OnUpdateEvent -= OnUpdate;
            
            GlobalEventsHelper.InvokeOnObjectsCollectionUnselected();
        }
        #endregion
    }
}
