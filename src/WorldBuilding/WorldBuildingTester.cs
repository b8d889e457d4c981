/*
 * Test screen that builds a random world into one shared grid model and shows it. Awake creates
 * the model, points five positioners at it, generates once and listens for a saved world to load.
 * Loading swaps the model in every positioner and refills the existing view. The button
 * regenerates: tiles, then roads, then lakes, then props only when the toggle is on.
 */
using System.Linq;
using System.Threading.Tasks;
using Database;
using Generation;
using Helpers.Events;
using UnityEngine;
using UnityEngine.UI;
using WorldBuilding.UI;

namespace WorldBuilding
{
    public class WorldBuildingTester : MonoBehaviour
    {
        [SerializeField] private WorldGridView worldGridViewPrefab;
        [SerializeField] private WorldBuildingUIController worldBuildingUIController;
        
        [SerializeField] private Button generateWorldButton;
        [SerializeField] private Toggle placePropsToggle;

        /// <summary>
        /// Read only in Awake, where both prop positioners get this count; later changes don't
        /// reach them.
        /// </summary>
        [SerializeField] private int amountOfProps = 70;

        /// <summary>
        /// Both lake values are passed once in Awake, so later inspector edits don't reach the lake
        /// positioner.
        /// </summary>
        [SerializeField] private float lakeSpreadProbability = 1;
        [SerializeField] private float lakeSpreadProbabilityDrop = 0.003f;
        
        private RandomTilesPositioner _randomTilesPositioner;
        private RandomLakesPositioner _randomLakesPositioner;
        private RandomPropsPositioner _randomBottomPropsPositioner;
        private RandomPropsPositioner _randomTopPropsPositioner;
        private RandomRoadsPositioner _randomRoadsPositioner;
        
        private WorldGridModel _worldGridModel;
        
        private WorldGridView _currentWorldGridView;

        private Canvas _canvas;

        private void Awake()
        {
            // Needs a Canvas on this same object, since the camera polling below uses it at once.
            _canvas = GetComponent<Canvas>();

            // Not awaited: Awake carries on while the camera is polled in the background.
            SetCanvasCameraWhenReady();

            _worldGridModel = new WorldGridModel();
            
            // Every positioner gets the same model, so all of them write into one grid.
            _randomTilesPositioner = new RandomTilesPositioner(_worldGridModel, 
                DatabaseManager.CellItemsTable.Items.ToList(), 0);
            
            _randomRoadsPositioner = new RandomRoadsPositioner(_worldGridModel, 
                DatabaseManager.ForestRoadTable.Items.ToList(), 0);
            
            _randomLakesPositioner = new RandomLakesPositioner(_worldGridModel, 
                DatabaseManager.ForestLakeTable.Items.ToList(), 0, 
                lakeSpreadProbability, lakeSpreadProbabilityDrop);
            
            _randomBottomPropsPositioner = new RandomPropsPositioner(_worldGridModel, amountOfProps,
                DatabaseManager.ForestBottomPropsTable.Items.ToList(), 1);
            
            _randomTopPropsPositioner = new RandomPropsPositioner(_worldGridModel, amountOfProps,
                DatabaseManager.ForestTopPropsTable.Items.ToList(), 1);
            
            // Runs in Awake, before OnEnable adds the button listener, and reads the toggle's
            // state at that moment.
            GenerateGrid();

            // Removed in OnDestroy, not OnDisable, so a disabled tester still reacts to loaded
            // worlds.
            GlobalEventsHelper.OnWorldToLoadConfirmedEvent += OnWorldToLoadConfirmed;
        }

        /// <summary>
        /// Retries every 100 ms until Camera.main yields a camera, covering the case where no main
        /// camera exists yet; it keeps looping for as long as none is found.
        /// </summary>
        private async void SetCanvasCameraWhenReady()
        {
            while (_canvas.worldCamera == null)
            {
                _canvas.worldCamera = Camera.main;
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// The positioners are pointed at the loaded model so the next generation edits it rather
        /// than the replaced one. The view already exists from the first GenerateGrid, so it is
        /// only refilled.
        /// </summary>
        private void OnWorldToLoadConfirmed(WorldGridModel worldGridModel)
        {
            _worldGridModel = worldGridModel;

            _randomTilesPositioner.SetGridModel(_worldGridModel);
            _randomRoadsPositioner.SetGridModel(_worldGridModel);
            _randomLakesPositioner.SetGridModel(_worldGridModel);
            _randomBottomPropsPositioner.SetGridModel(_worldGridModel);
            _randomTopPropsPositioner.SetGridModel(_worldGridModel);

            InitializeGridView(_worldGridModel);
        }

        /// <summary>
        /// Steps run in a fixed order over the same model: base tiles, roads, lakes, then props.
        /// With the toggle off, Clear is called on both prop positioners instead.
        /// </summary>
        private void GenerateGrid()
        {
            _randomTilesPositioner.PerformPositioning();
            _randomRoadsPositioner.PerformPositioning();
            _randomLakesPositioner.PerformPositioning();

            if (placePropsToggle.isOn)
            {
                _randomBottomPropsPositioner.PerformPositioning();
                _randomTopPropsPositioner.PerformPositioning();
            }
            else
            {
                _randomBottomPropsPositioner.Clear();
                _randomTopPropsPositioner.Clear();
            }
            
            // Only the first call creates the view; after that ShowGrid leaves it as it is.
            ShowGrid(_worldGridModel);
        }
        
        private void ShowGrid(WorldGridModel gridModel)
        {
            if (_currentWorldGridView == null)
            {
                _currentWorldGridView = Instantiate(worldGridViewPrefab, Vector3.zero, Quaternion.identity);
                InitializeGridView(gridModel);
                worldBuildingUIController.Initialize(_currentWorldGridView);
            }
        }

        private void InitializeGridView(WorldGridModel gridModel)
        {
            _currentWorldGridView.Initialize(gridModel);
        }

        private void OnDestroy()
        {
            GlobalEventsHelper.OnWorldToLoadConfirmedEvent -= OnWorldToLoadConfirmed;
        }

        /// <summary>
        /// Hooked to the button in OnEnable and unhooked in OnDisable.
        /// </summary>
        private void OnGenerateWorldButtonClicked()
        {
            GenerateGrid();
        }

        private void OnEnable()
        {
            generateWorldButton.onClick.AddListener(OnGenerateWorldButtonClicked);
        }

        private void OnDisable()
        {
            generateWorldButton.onClick.RemoveListener(OnGenerateWorldButtonClicked);
        }
    }
}
