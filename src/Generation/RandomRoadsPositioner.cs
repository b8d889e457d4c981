/*
 * Paints one road patch around a random grid-locked cell that does not yet block props. The cell
 * and its GetAllDirectNeighbours result form the road, and the direct neighbours of all those
 * cells are collected as a dirt border. Every one of these cells gets the first available item's
 * sprite, then a sprite chosen by the first roads rule set, and is flagged to block props and to
 * allow spawning.
 */
using System.Collections.Generic;
using System.Linq;
using Database.Items;
using Database;
using Extensions;

namespace Generation
{
	public class RandomRoadsPositioner : BaseRandomPositioner
	{
		public RandomRoadsPositioner(WorldBuilding.WorldGridModel gridModel, List<CellItem> availableObjects, int sortingOrder) : base(gridModel, availableObjects, sortingOrder, true, false)
		{
		}

		public override void PerformPositioning()
		{
			WorldBuilding.WorldCellModel cell =
				GridModel.Cells.Where(cell => !cell.PreventsPropsPlacement && cell.Positionable.IsGridLocked)
					.GetRandomItem();

			List<WorldBuilding.WorldCellModel> roadCells = GridModel.GetAllDirectNeighbours(cell).ToList();

			roadCells.Add(cell);

			List<WorldBuilding.WorldCellModel> surroundingDirtCells = new List<WorldBuilding.WorldCellModel>();

			for(int i = 0; i < roadCells.Count; i++)
			{
				WorldBuilding.WorldCellModel[] neighbours = GridModel.GetDirectNeighbours(roadCells[i]);

				for(int j = 0; j < neighbours.Length; j++)
				{
					// Contains keeps repeats out of the border list when neighbouring road cells
					// share neighbours.
					if(surroundingDirtCells.Contains(neighbours[j]) == false)
					{
                        surroundingDirtCells.Add(neighbours[j]);
                    }
				}
			}

			roadCells.AddRange(surroundingDirtCells);

			CellItem item = AvailableObjects.First();

			for (int i = 0; i < roadCells.Count; i++)
			{
				roadCells[i].SpriteHolder.SetSpriteAddressable(item.SpriteAddressable);
				roadCells[i].SetPreventsPropsPlacement(true);
				roadCells[i].SetCanBeUsedForSpawning(true);
			}

			CellRuleSetContainer ruleSetContainer = DatabaseManager.RoadsCellRuleSetsTable.Items[0];

			// This is a separate pass, so the rule set runs only after every road and border cell
			// already has the base sprite.
			for (int i = 0; i < roadCells.Count; i++)
			{
				string spriteAddressable =
					ruleSetContainer.GetSpriteAddressableForCell(GridModel, roadCells[i], DatabaseManager.ForestRoadTable);
				roadCells[i].SpriteHolder.SetSpriteAddressable(spriteAddressable);
				roadCells[i].SetPreventsPropsPlacement(true);
			}
		}

	}
}
