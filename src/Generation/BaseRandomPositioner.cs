/*
 * Abstract base for positioners that place or repaint cells on a WorldGridModel. It stores the
 * grid, the candidate cell items and the settings (sorting order, grid lock, destroy-on-erase)
 * that subclasses stamp onto the cells they create. Subclasses do their work in
 * PerformPositioning. SetGridModel swaps the grid and then calls OnGridModelChanged, so subclasses
 * can rebuild anything they cached from the old grid.
 */
using System.Collections.Generic;
using Database.Items;
using UnityEngine;

namespace Generation
{
	public abstract class BaseRandomPositioner
	{
		private Vector2Int _lastItemPosition;
		protected List<CellItem> AvailableObjects { get; private set; }
		protected WorldBuilding.WorldGridModel GridModel { get; private set; }
		protected int MaxAmountOfObjects { get; private set; }
		protected int SortingOrder { get; private set; }
		protected bool IsGridLocked { get; private set; }
		protected bool DestroysOnErase { get; private set; }


		protected BaseRandomPositioner(WorldBuilding.WorldGridModel gridModel, List<CellItem> availableObjects, int sortingOrder, bool isGridLocked, bool destroysOnErase)
		{
			GridModel = gridModel;
			// Defaults to the grid's cell count, so a 10x8 grid allows 80 objects.
			MaxAmountOfObjects = gridModel.Size.x * gridModel.Size.y;
			AvailableObjects = availableObjects;
			SortingOrder = sortingOrder;
			IsGridLocked = isGridLocked;
			DestroysOnErase = destroysOnErase;
		}

		protected BaseRandomPositioner(WorldBuilding.WorldGridModel gridModel, int maxAmountOfObjects, List<CellItem> availableObjects, int sortingOrder, bool isGridLocked, bool destroysOnErase)
		{
			GridModel = gridModel;
			MaxAmountOfObjects = maxAmountOfObjects;
			AvailableObjects = availableObjects;
			SortingOrder = sortingOrder;
			IsGridLocked = isGridLocked;
			DestroysOnErase = destroysOnErase;
		}

		public void SetGridModel(WorldBuilding.WorldGridModel worldGridModel)
		{
			GridModel = worldGridModel;
			OnGridModelChanged();
		}

		public abstract void PerformPositioning();

		protected virtual void OnGridModelChanged()
		{

		}

		public virtual void Clear()
		{

		}
	}
}
