/*
 * Lays out or repaints the grid-locked ground tiles. On the first run, with no cached list, it
 * creates one cell per drawn item at successive row-major positions centred on the origin and adds
 * them to the grid. Later runs reuse the cached cells by index and replace only their collider and
 * sprite. After either path, every cached tile has its props-blocking and spawning flags cleared,
 * and OnGridModelChanged refills the cache from a new grid.
 */
using System.Collections.Generic;
using System.Linq;
using Database.Items;
using Extensions;
using UnityEngine;
using WorldBuilding;

namespace Generation
{
	public class RandomTilesPositioner : BaseRandomPositioner
	{
		private List<WorldCellModel> _currentTilesData;

		private Vector2Int _lastItemPosition;
		private Vector2Int _offset;

		public RandomTilesPositioner(WorldGridModel gridModel, List<CellItem> availableObjects, int sortingOrder) : base(gridModel, availableObjects, sortingOrder, true, false)
		{
		}

		public override void PerformPositioning()
		{
			// This is the integer half of the size: 10x8 gives (5,4), so positions span (-5,-4) to
			// (4,3).
			_offset = GridModel.Size / 2;
			List<CellItem> itemsToBeUsed = AvailableObjects.GetRandomItems(MaxAmountOfObjects);

			bool firstTime = _currentTilesData == null;
			if(firstTime)
			{
				_currentTilesData = new List<WorldCellModel>(itemsToBeUsed.Count);
			}

			for (int i = 0; i < itemsToBeUsed.Count; i++)
			{
				string spriteAddressable = itemsToBeUsed[i].SpriteAddressable;

				CellColliderData playerCollider = itemsToBeUsed[i].PlayerCollider;
				CellColliderData raycastCollider = itemsToBeUsed[i].RaycastCollider;
				if(firstTime)
				{
					Vector2Int position = GetPositionForItem();
					
					WorldCellModel model = new WorldCellModel(position, spriteAddressable, playerCollider,
						raycastCollider, SortingOrder, IsGridLocked, DestroysOnErase, itemsToBeUsed[i].CanBeUsedForSpawning);

					_currentTilesData.Add(model);
					continue;
				}
				// Cell i receives item i, so the cache must hold at least as many cells as items
				// drawn.
				_currentTilesData[i].PlayerCollider.Set(playerCollider);
				_currentTilesData[i].SpriteHolder.SetSpriteAddressable(spriteAddressable);
			}

			for (int i = 0; i < _currentTilesData.Count; i++)
			{
				_currentTilesData[i].SetPreventsPropsPlacement(false);
				_currentTilesData[i].SetCanBeUsedForSpawning(false);
			}

			if(firstTime)
			{
				GridModel.AddNewCells(_currentTilesData);
			}

			_lastItemPosition = default;
		}

		private Vector2Int GetPositionForItem()
		{
			// Returns the cursor and then advances it. With width 3 it yields x values 0, 1 and 2,
			// then wraps to the next row.
			Vector2Int itemPosition = _lastItemPosition;

			bool needsYIncrement = _lastItemPosition.x >= GridModel.Size.x - 1;

			if(needsYIncrement)
			{
				_lastItemPosition = new Vector2Int(0, _lastItemPosition.y + 1);
				return (itemPosition - _offset);
			}

			_lastItemPosition = _lastItemPosition.SetX(_lastItemPosition.x + 1);
			return (itemPosition - _offset);
		}


		protected override void OnGridModelChanged()
		{
			base.OnGridModelChanged();
			_currentTilesData = GridModel.Cells.Where(cell => cell.Positionable.IsGridLocked).ToList();
		}
	}
}
