/*
 * Scatters props at free, non-grid-locked positions. Each run first removes existing cells that
 * use any available prop's sprite. It then draws random items and gives each a random position
 * inside the box spanned by the grid-locked tiles. A position closer than one unit to a cell that
 * blocks props is discarded without a retry, so fewer props than items can be added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Database.Items;
using Extensions;
using UnityEngine;
using WorldBuilding;
using Vector2Extensions = Extensions.Vector2Extensions;

namespace Generation
{
	public class RandomPropsPositioner : BaseRandomPositioner
	{
		public RandomPropsPositioner(WorldGridModel gridModel, int maxAmountOfObjects, List<CellItem> availableObjects, int sortingOrder) : base(gridModel, maxAmountOfObjects, availableObjects, sortingOrder, false, true)
		{
		}

		public override void Clear()
		{
			base.Clear();

			// Cells are matched by sprite address alone, so any cell showing one of these sprites
			// is removed, however it was placed.
			List<WorldCellModel> cellsToRemove = GridModel.Cells.Where((cell) => AvailableObjects.Any(
					(obj) => string.Equals(obj.SpriteAddressable, cell.SpriteHolder.SpriteAddressable))).ToList();
			GridModel.RemoveCells(cellsToRemove);
		}

		public override void PerformPositioning()
		{
			Clear();

			WorldCellModel[] forbiddenPlacementTiles = GridModel.Cells.Where((cell) => cell.PreventsPropsPlacement).ToArray();
			WorldCellModel[] gridLockedTiles = GridModel.Cells.Where(cell => cell.Positionable.IsGridLocked).ToArray();

			// Sorting by x and then y makes the first and last tiles the lower-left and
			// upper-right corners of a rectangular grid, for example (-5,-4) and (4,3) for a 10x8
			// grid.
			WorldCellModel[] gridLockedTilesSortedByPosition = gridLockedTiles.OrderBy(cell => cell.Positionable.Position.x).ThenBy(cell => cell.Positionable.Position.y).ToArray();
			Vector2 lowerLeftCornerPosition = gridLockedTilesSortedByPosition.First().Positionable.Position;
			Vector2 upperRightCornerPosition = gridLockedTilesSortedByPosition.Last().Positionable.Position;

			List<CellItem> itemsToBeUsed = AvailableObjects.GetRandomItems(MaxAmountOfObjects);
			List<WorldCellModel> dataItems = new List<WorldCellModel>(itemsToBeUsed.Count);
			
			for (int i = 0; i < itemsToBeUsed.Count; i++)
			{
				Vector2 randomPosition = Vector2Extensions.Random(lowerLeftCornerPosition, upperRightCornerPosition);

				// For example, a blocking tile at (2,3) rejects (2.6,3.5), which lies about 0.78
				// away.
				bool forbidPlacement = forbiddenPlacementTiles.Any(cell => Vector2.Distance(cell.Positionable.Position, randomPosition) < 1);
				if(forbidPlacement)
				{
					continue;
				}

				string spriteAddressable = itemsToBeUsed[i].SpriteAddressable;

				CellColliderData playerCollider = itemsToBeUsed[i].PlayerCollider;
				CellColliderData raycastCollider = itemsToBeUsed[i].RaycastCollider;

				WorldCellModel model = new WorldCellModel(randomPosition, spriteAddressable, playerCollider,
					raycastCollider, SortingOrder, IsGridLocked, DestroysOnErase, itemsToBeUsed[i].CanBeUsedForSpawning);
				
				dataItems.Add(model);
			}

			GridModel.AddNewCells(dataItems);
		}
	}
}
