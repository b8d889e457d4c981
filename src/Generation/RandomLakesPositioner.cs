/*
 * Grows one lake of grid-locked cells. It starts from a random grid-locked seed and expands pass
 * by pass into shuffled neighbours, with a chance that falls after every neighbour it checks. It
 * then keeps pruning tiles that have at most one direct lake neighbour. Finally it paints the
 * remaining tiles with the first available item and with per-cell sprites from the first lakes
 * rule set, and flags every lake tile to block prop placement.
 */
using System.Collections.Generic;
using System.Linq;
using Database;
using Database.Items;
using Database.Tables;
using Extensions;
using UnityEngine;
using WorldBuilding;

namespace Generation
{
	public class RandomLakesPositioner : BaseRandomPositioner
	{
		private readonly float _probabilityDrop;
		private readonly float _probability;

		public RandomLakesPositioner(WorldGridModel gridModel, List<CellItem> availableObjects, int sortingOrder, float probability, float probabilityDrop) : base(gridModel, availableObjects, sortingOrder, true, false)
		{
			_probability = probability;
			_probabilityDrop = probabilityDrop;
		}

		public override void PerformPositioning()
		{
			WorldCellModel cell = GridModel.Cells.Where((cell) => cell.Positionable.IsGridLocked).GetRandomItem();

			List<WorldCellModel> lakeTiles = new List<WorldCellModel>()
			{
				cell
			};

			// The drop is paid for every neighbour visited, even one already in the lake. With
			// probability 1 and drop 0.25, only the first four neighbours checked can join, since
			// Random.value is never below 0.
			float currentProbability = _probability;

			while(currentProbability > 0)
			{
				List<WorldCellModel> newLakeTiles = new List<WorldCellModel>();
				bool groupWasExpanded = false;

				// Only tiles present at the start of the pass are expanded. Tiles found now are
				// merged afterwards and expand in the next pass.
				for(int i = 0; i < lakeTiles.Count; i++)
				{
					WorldCellModel[] neighbours = GridModel.GetAllNeighbours(lakeTiles[i]);

					neighbours.Shuffle();

					for(int j = 0; j < neighbours.Length; j++)
					{
						var neighbour = neighbours[j];

						if(lakeTiles.Contains(neighbour) == false && newLakeTiles.Contains(neighbour) == false && Random.value < currentProbability)
						{
							newLakeTiles.Add(neighbour);
							groupWasExpanded = true;
						}

						currentProbability -= _probabilityDrop;
					}
				}

				lakeTiles.AddRange(newLakeTiles);

				if(groupWasExpanded == false)
				{
					break;
				}
			}

			bool removedAny = true;
			while(removedAny)
			{
				removedAny = false;
				// Removing a tile can leave its neighbours with only one match, so the sweep
				// repeats until nothing changes. Walking backwards keeps RemoveAt from skipping
				// the next tile.
				for(int i = lakeTiles.Count - 1; i >= 0; i--)
				{
					WorldCellModel[] neighbours = GridModel.GetDirectNeighbours(lakeTiles[i]);
					int matches = lakeTiles.Intersect(neighbours).ToArray().Length;
					if(matches <= 1)
					{
						lakeTiles.RemoveAt(i);
						removedAny = true;
					}
				}
			}

			CellItem item = AvailableObjects[0];
			for(int i = 0; i < lakeTiles.Count; i++)
			{
				lakeTiles[i].PlayerCollider.Set(item.PlayerCollider);
				lakeTiles[i].SpriteHolder.SetSpriteAddressable(item.SpriteAddressable);
			}

			CellRuleSetContainer ruleSetContainer = DatabaseManager.LakesCellRuleSetsTable.Items[0];

			for (int i = 0; i < lakeTiles.Count; i++)
			{
				string spriteAddressable = ruleSetContainer.GetSpriteAddressableForCell(GridModel, lakeTiles[i], DatabaseManager.ForestLakeTable);
				lakeTiles[i].SpriteHolder.SetSpriteAddressable(spriteAddressable);
				lakeTiles[i].SetPreventsPropsPlacement(true);
			}
		}

	}
}
