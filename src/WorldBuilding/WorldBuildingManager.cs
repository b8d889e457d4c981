/*
 * Creates one grid view from a prefab the first time a grid model is shown, fills it from that
 * model and hands it to the UI controller. Later ShowGrid calls do nothing. InitializeGridView
 * refills the existing view and needs ShowGrid to have run first, since it uses the stored view.
 */
using UnityEngine;
using WorldBuilding.UI;

namespace WorldBuilding
{
    public class WorldBuildingManager : MonoBehaviour
    {
        [SerializeField] private WorldGridView worldGridViewPrefab;
        [SerializeField] private WorldBuildingUIController worldBuildingUIController;
        
        private WorldGridView _currentWorldGridView;

        public void ShowGrid(WorldGridModel gridModel)
        {
            if (_currentWorldGridView == null)
            {
                _currentWorldGridView = Instantiate(worldGridViewPrefab, Vector3.zero, Quaternion.identity);
                InitializeGridView(gridModel);
                worldBuildingUIController.Initialize(_currentWorldGridView);
            }
        }

        public void InitializeGridView(WorldGridModel gridModel)
        {
            _currentWorldGridView.Initialize(gridModel);
        }
    }
}
