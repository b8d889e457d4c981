/*
 * Mirrors a world grid model as child cell views. On initialization it destroys any existing views
 * and creates one per model cell, then follows the model's add, remove and clear events to keep
 * _cellViews in step. It also listens for the global grid-moved event and forwards the offset to
 * the model instead of moving views itself. It offers area queries and raycast toggles over the
 * views it created.
 */
using System.Collections.Generic;
using System.Linq;
using Helpers.Events;
using UI.Abstract;
using UnityEngine;

namespace WorldBuilding
{
    public class WorldGridView : BaseDataView<WorldGridModel>
    {
        /// <summary>
        /// Holds one view per model cell in creation order; views are matched back to their models
        /// by reference.
        /// </summary>
        private readonly List<WorldCellView> _cellViews = new();
        
        [SerializeField] private WorldCellView cellViewPrefab;

        #region Set Up

        protected override void OnInitialized()
        {
            base.OnInitialized();
            
            // For example, a 40x40 grid is named "WorldGridView [40x40]".
            gameObject.name = $"{GetType().Name} [{Data.Size.x}x{Data.Size.y}]";
            GenerateCells();
            
            Data.OnNewCellAddedEvent += OnNewCellAdded;
            Data.OnCellsClearedEvent += OnCellsCleared;
            Data.OnCellRemovedEvent += OnCellRemoved;
            GlobalEventsHelper.OnWorldBuildingGridMovedEvent += OnWorldBuildingGridMoved;
        }

        protected override void OnUnInitialized()
        {
            base.OnUnInitialized();
            
            Data.OnNewCellAddedEvent -= OnNewCellAdded;
            Data.OnCellsClearedEvent -= OnCellsCleared;
            Data.OnCellRemovedEvent -= OnCellRemoved;
            GlobalEventsHelper.OnWorldBuildingGridMovedEvent -= OnWorldBuildingGridMoved;
        }

        #endregion
        
        /// <summary>
        /// Only views whose cell has no sprite are changed; cells with a sprite keep their current
        /// raycast collider state.
        /// </summary>
        public void EnableRaycastCollidersForEmptyCells(bool value)
        {
            for (int i = 0; i < _cellViews.Count; i++)
            {
                var isCellEmpty = _cellViews[i].Data.SpriteHolder.IsEmpty();

                if (isCellEmpty)
                {
                    _cellViews[i].EnableRaycastCollider(value);
                }
            }
        }

        #region CreateCell

        private void OnNewCellAdded(WorldCellModel cellModel) => CreateCellView(cellModel);
        
        private void OnCellsCleared() => DestroyCurrentCells();

        private void OnCellRemoved(WorldCellModel cellModel)
        {
            // Matches by reference, and a model with no view is ignored. Destroy waits until the
            // end of the frame, but the view leaves the list at once.
            WorldCellView worldCellView = _cellViews.FirstOrDefault(view => view.Data == cellModel);

            if (worldCellView != null)
            {
                _cellViews.Remove(worldCellView);
                Destroy(worldCellView.gameObject);
            }
        }

        /// <summary>
        /// Tests each view's transform position against an inclusive world-space rectangle; the
        /// corners may be given in any order.
        /// </summary>
        public WorldCellView[] GetCellsInArea(Vector2 areaStart, Vector2 areaEnd)
        {
            return _cellViews.Where(cell => cell.IsInArea(areaStart, areaEnd)).ToArray();
        }

        private void OnWorldBuildingGridMoved(Vector2Int offset)
        {
            Data.AddOffsetForAllCells(offset);
        }
        
        private void GenerateCells()
        {
            // Clearing first stops a repeated initialization from leaving duplicate views.
            DestroyCurrentCells();
            
            for (int i = 0; i < Data.Cells.Count; i++)
            {
                CreateCellView(Data.Cells[i]);
            }
        }

        private void CreateCellView(WorldCellModel cellModel)
        {
            WorldCellView createdCellView = Instantiate(cellViewPrefab, transform);
            createdCellView.Initialize(cellModel);
            _cellViews.Add(createdCellView);
        }

        /// <summary>
        /// Destroy only schedules removal for the end of the frame, while the list is emptied at
        /// once so new views can be added in the same frame.
        /// </summary>
        private void DestroyCurrentCells()
        {
            for (int i = _cellViews.Count - 1; i >= 0; i--)
            {
                Destroy(_cellViews[i].gameObject);
            }
            
            _cellViews.Clear();
        }

        #endregion
    }
}
