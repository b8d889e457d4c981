/*
 * Inspector for a box selection. The global range-selected event binds a non-empty range, spawns
 * one description view per selected cell, and shows the panel with its UI collider active. The
 * unselected event unbinds and hides it. The panel starts hidden and listens to both events only
 * while enabled.
 */
using Helpers.Events;
using Extensions;
using Helpers.Spawners;
using UI;
using UI.Abstract;
using UnityEngine;

namespace WorldBuilding.UI.InspectorPanels
{
	public class BoxSelectInspectorPanel : BaseDataView<WorldCellsRangeModel>
	{
		[SerializeField] private ViewSpawner viewSpawner;
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private UIBoxCollider uiBoxCollider;
		private void Awake()
		{
			Hide();
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			if(Data == null)
			{
				viewSpawner.DisableAllAfterIndex(0);
				return;
			}

			viewSpawner.Spawn<WorldCellModel, WorldCellViewDescriptionView>(Data.Cells);
		}

		private void Show()
		{
			uiBoxCollider.SetColliderActive(true);
			canvasGroup.Enable();
		}

		private void Hide()
		{
			uiBoxCollider.SetColliderActive(false);
			canvasGroup.Disable();
		}

		private void OnWorldBuildingCellsRangeSelected(WorldCellsRangeModel cellsRangeModel)
		{
			// A null range is not caught here, since a null count compared with 0 is false. Only a
			// non-null range with no cells is ignored.
			if(cellsRangeModel?.Cells.Count == 0)
			{
                return;
			}
			Initialize(cellsRangeModel);
			Show();

		}

		private void OnWorldBuildingCellsRangeUnselected()
		{
			UnInitialize();
			Hide();
		}

		private void OnEnable()
		{
			GlobalEventsHelper.OnWorldBuildingCellsRangeSelectedEvent += OnWorldBuildingCellsRangeSelected;
			GlobalEventsHelper.OnWorldBuildingCellsRangeUnselectedEvent += OnWorldBuildingCellsRangeUnselected;
		}

		private void OnDisable()
		{
			GlobalEventsHelper.OnWorldBuildingCellsRangeSelectedEvent -= OnWorldBuildingCellsRangeSelected;
			GlobalEventsHelper.OnWorldBuildingCellsRangeUnselectedEvent -= OnWorldBuildingCellsRangeUnselected;
		}
	}
}
