/*
 * Holds the serializable list of world cells and the grid size, answers spatial queries over the
 * cells, and raises events when cells are added, removed or cleared so a view can mirror the list.
 * Every position lookup goes through GetCellAtPosition, a linear search comparing positions with
 * ApproximatelyEqualTo, so each neighbour query costs one pass over Cells. Listeners only hear
 * about changes made through the add, remove and clear methods here; AddOffsetForAllCells instead
 * moves cells in place through their positionable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Extensions;
using Helpers;
using Newtonsoft.Json;
using UnityEngine;

namespace WorldBuilding
{
    [Serializable]
    public class WorldGridModel
    {
        #region Events

        public event Action<WorldCellModel> OnNewCellAddedEvent;
        public event Action<WorldCellModel> OnCellRemovedEvent;
        public event Action OnCellsClearedEvent;

        #endregion
        
        /// <summary>
        /// Serialized under the single-letter key "C" (size under "S"); changing either key stops
        /// existing JSON from loading into these properties.
        /// </summary>
        [JsonProperty(PropertyName = "C")]
        public List<WorldCellModel> Cells { get; private set; } = new ();
        
        [JsonProperty(PropertyName = "S")]
        public Vector2Int Size { get; private set; } = new (40, 40);
        
        /// <summary>
        /// Derived from Size, not from Cells.Count: the default 40x40 gives 1600 even when the list
        /// is empty.
        /// </summary>
        [JsonIgnore]
        public int AmountOfCells => Size.x * Size.y;

        #region Clamp

        /// <summary>
        /// Picks a random cell among those whose CanBeUsedForSpawning is true and returns its
        /// position.
        /// </summary>
        public Vector2 GetRandomTilePositionForSpawn()
        {
            var cell = Cells.Where(cell => cell.CanBeUsedForSpawning)
                .GetRandomItem();
            
            return cell.Positionable.Position;
        }
        
        #endregion
        
        #region GetNeighbours
        
        /// <summary>
        /// Top means +y: a cell at (2,3) looks for (2,4). Returns null when no cell is there.
        /// </summary>
        public WorldCellModel GetTopNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + Vector2.up);
        }

        public WorldCellModel GetBottomNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + Vector2.down);
        }

        public WorldCellModel GetLeftNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + Vector2.left);
        }

        public WorldCellModel GetRightNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + Vector2.right);
        }
        
        
        
        /// <summary>
        /// Diagonal offsets combine both axes; for example, the top-left of (2,3) is (1,4).
        /// </summary>
        public WorldCellModel GetTopLeftNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + new Vector2(-1,1));
        }

        public WorldCellModel GetTopRightNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + new Vector2(1, 1));
        }

        public WorldCellModel GetBottomLeftNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + new Vector2(-1  , -1));
        }

        public WorldCellModel GetBottomRightNeighbourForCell(WorldCellModel cellModel)
        {
            return GetCellAtPosition(cellModel.Positionable.Position + new Vector2(1, -1));
        }
        
        
        
        /// <summary>
        /// Returns the contiguous run of cells to the left, nearest first, stopping at the first
        /// empty position.
        /// </summary>
        public WorldCellModel[] GetAllNeighboursToLeft(WorldCellModel cellModel)
        {
            return GetAllNeighboursWithMethod(cellModel, GetLeftNeighbourForCell);
        }

        public WorldCellModel[] GetAllNeighboursToRight(WorldCellModel cellModel)
        {
            return GetAllNeighboursWithMethod(cellModel, GetRightNeighbourForCell);
        }

        public WorldCellModel[] GetAllNeighboursToTop(WorldCellModel cellModel)
        {
            return GetAllNeighboursWithMethod(cellModel, GetTopNeighbourForCell);
        }
        
        public WorldCellModel[] GetAllNeighboursToBottom(WorldCellModel cellModel)
        {
            return GetAllNeighboursWithMethod(cellModel, GetBottomNeighbourForCell);
        }

        /// <summary>
        /// Concatenates the full left, right, top and bottom runs, giving the row and column
        /// through the cell without the cell itself. Unlike GetDirectNeighbours, it is not limited
        /// to adjacent cells.
        /// </summary>
        public WorldCellModel[] GetAllDirectNeighbours(WorldCellModel cellModel)
        {
            var cells = new List<WorldCellModel>();
            
            cells.AddRange(GetAllNeighboursToLeft(cellModel));
            cells.AddRange(GetAllNeighboursToRight(cellModel));
            cells.AddRange(GetAllNeighboursToTop(cellModel));
            cells.AddRange(GetAllNeighboursToBottom(cellModel));

            return cells.ToArray();
        }

        /// <summary>
        /// Steps repeatedly with the given lookup until it returns null, and never adds the start
        /// cell. Example: from (0,0) with cells at (1,0), (2,0) and (4,0), stepping right yields
        /// (1,0) and then (2,0), and stops at the gap at (3,0), so (4,0) is not included.
        /// </summary>
        private WorldCellModel[] GetAllNeighboursWithMethod(WorldCellModel cellModel, Func<WorldCellModel, WorldCellModel> getNeighbourMethod)
        {
            var cells = new List<WorldCellModel>();
            var currentCell = cellModel;
            
            while (true)
            {
                currentCell = getNeighbourMethod.Invoke(currentCell);
                
                if (currentCell is not null) cells.Add(currentCell);
                else break;
            }

            return cells.ToArray();
        }


        /// <summary>
        /// Up to eight cells: direct ones first (top, bottom, left, right), then diagonals
        /// (top-left, top-right, bottom-left, bottom-right), with empty positions omitted.
        /// </summary>
        public WorldCellModel[] GetAllNeighbours(WorldCellModel cellModel)
        {
            var directNeighbours = GetDirectNeighbours(cellModel);
            var diagonalNeighbours = GetDiagonalNeighbours(cellModel);
            var cells = new List<WorldCellModel>();

            cells.AddRange(directNeighbours);
            cells.AddRange(diagonalNeighbours);
            
            return cells.ToArray();
        }

        public WorldCellModel[] GetDirectNeighbours(WorldCellModel cellModel)
        {
            var neighbours = new [] { GetTopNeighbourForCell(cellModel), GetBottomNeighbourForCell(cellModel), GetLeftNeighbourForCell(cellModel), GetRightNeighbourForCell(cellModel) };

            // Empty positions come back as null and are filtered out, so the result holds zero to
            // four cells.
            return neighbours
                .Where(neighbour => neighbour != null)
                .ToArray();
        }

        public WorldCellModel[] GetDiagonalNeighbours(WorldCellModel cellModel)
        {
            var neighbours = new []{ GetTopLeftNeighbourForCell(cellModel), GetTopRightNeighbourForCell(cellModel), GetBottomLeftNeighbourForCell(cellModel), GetBottomRightNeighbourForCell(cellModel)};

            return neighbours
                .Where(neighbour => neighbour != null)
                .ToArray();
        }

        #endregion
        
        /// <summary>
        /// Returns the first match in list order, or null. If two cells share a position, only the
        /// earlier one is ever found.
        /// </summary>
        public WorldCellModel GetCellAtPosition(Vector2 position)
        {
            return Cells.FirstOrDefault(cell => cell.Positionable.Position.ApproximatelyEqualTo(position));
        }

        /// <summary>
        /// Vector2Int converts implicitly to Vector2, so each cell moves by whole units: (2,3) with
        /// offset (-1,0) becomes (1,3).
        /// </summary>
        public void AddOffsetForAllCells(Vector2Int offset)
        {
            for (int index = 0; index < Cells.Count; index++)
            {
                Vector2 position = Cells[index].Positionable.Position;
                Vector2 offsetPosition = position + offset;

                Cells[index].Positionable.SetPosition(offsetPosition);
            }
        }

        /// <summary>
        /// Adds the whole batch before raising any event, so handlers already see every new cell in
        /// Cells. The sequence is enumerated twice, so a lazy query would be evaluated twice.
        /// </summary>
        public void AddNewCells(IEnumerable<WorldCellModel> cells)
        {
            Cells.AddRange(cells);

            foreach (WorldCellModel worldCellModel in cells)
            {
                OnNewCellAddedEvent?.Invoke(worldCellModel);
            }
        }

        /// <summary>
        /// Null input is ignored. The input is copied to an array first, so passing Cells itself,
        /// or a query over it, does not change the sequence being iterated while cells are removed.
        /// </summary>
        public void RemoveCells(IEnumerable<WorldCellModel> cells)
        {
            if (cells == null)
            {
                return;
            }
            
            var cellsArray = cells.ToArray();
            
            //inverse to not mess up collection
            for (int i = cellsArray.Length - 1; i >= 0; i--)
            {
                RemoveCell(cellsArray[i]);
            }
        }

        /// <summary>
        /// The removed event fires before the list changes, so handlers still find the cell in
        /// Cells. The event also fires for a cell that is not in the list; Remove then does
        /// nothing.
        /// </summary>
        public void RemoveCell(WorldCellModel cell)
        {
            OnCellRemovedEvent?.Invoke(cell);
            Cells.Remove(cell);
        }
        
        public void AddNewCell(WorldCellModel cell)
        {
            Cells.Add(cell);
            OnNewCellAddedEvent?.Invoke(cell);
        }

        /// <summary>
        /// No per-cell removed events are raised, so listeners must handle the clear event on its
        /// own.
        /// </summary>
        public void ClearCells()
        {
            Cells.Clear();
            OnCellsClearedEvent?.Invoke();
        }
    }
}
