/*
 * Central hub of the world-building toolbar. Initialize hands the grid and raycast helper to every
 * tool, subscribes to their toggle events, and routes raycast hits and drag events to whichever
 * tool is active. It selects the first tool last, because selecting starts that tool's per-frame
 * raycasting. It also listens to global selection events to remember which cells are selected, so
 * the flip buttons act on a single item or a box range alike. The other buttons zoom the
 * orthographic camera, save the grid data, or raise events that open the load and AI generation
 * panels.
 */
using Extensions;
using Helpers;
using Helpers.Events;
using Helpers.Raycast;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WorldBuilding.UI.Tools;

namespace WorldBuilding.UI
{
    public class WorldBuildingUIToolsController : MonoBehaviour
    {
        /// <summary>
        /// Order matters: the first entry is selected on Initialize, so an empty array makes
        /// Initialize throw.
        /// </summary>
        [SerializeField]
        private BaseWorldBuildingTool[] tools = default;

        /// <summary>
        /// Limits for the camera's orthographic size. Smaller values show less of the world, so
        /// minimumCameraZoom is the closest view.
        /// </summary>
        [SerializeField]
        private float minimumCameraZoom = 8;
        [SerializeField]
        private float maximumCameraZoom = 20;

        [Header("Buttons")]
        [SerializeField]
        private Button zoomInButton = default;
        [SerializeField]
        private Button zoomOutButton = default;
        [SerializeField]
        private Button flipHorizontallyButton = default;
        [SerializeField]
        private Button flipVerticallyButton = default;
        [SerializeField]
        private Button saveWorldButton = default;
        [SerializeField]
        private Button loadWorldButton = default;
        [SerializeField]
        private Button aiGenerationButton = default;

        private RaycastHelper _raycastHelper = default;
        private UIDragHelper _uiDragHelper = default;
        private BaseWorldBuildingTool _currentActiveTool;
        private WorldGridView _gridView;
        /// <summary>
        /// Cells the flip buttons act on: one item from the select tool or every cell of a box
        /// range. Null when nothing is selected.
        /// </summary>
        private WorldCellModel[] _selectedWorldCellsModels;

        public void Initialize(RaycastHelper raycastHelper, UIDragHelper uiDragHelper, WorldGridView gridView)
        {
            _raycastHelper = raycastHelper;
            _uiDragHelper = uiDragHelper;
            _gridView = gridView;

            for (int i = 0; i < tools.Length; i++)
            {
                tools[i].Initialize(_gridView, raycastHelper);
                tools[i].OnToggleValueChangedEvent += OnToolToggleValueChanged;
            }

            // Clicks reach the tools through this raycast event; OnCellClicked finds the cell view
            // and forwards it.
            _raycastHelper.OnObjectHitEvent += OnCellClicked;

            _uiDragHelper.OnBeginDragEvent += OnBeginDrag;
            _uiDragHelper.OnDragEvent += OnDrag;
            _uiDragHelper.OnEndDragEvent += OnEndDrag;

            GlobalEventsHelper.OnWorldBuildingCellsRangeSelectedEvent += OnWorldBuildingCellsRangeSelected;
            GlobalEventsHelper.OnWorldBuildingCellsRangeUnselectedEvent += OnWorldBuildingCellsRangeUnselected;
            GlobalEventsHelper.OnWorldItemSelectedEvent += OnWorldItemSelected;
            GlobalEventsHelper.OnWorldItemUnselectedEvent += OnWorldItemUnselected;

            // Must run after the loop, so the tool already has its helpers and the controller is
            // already listening for the toggle change.
            tools.First().Select();
        }

        private void OnWorldItemSelected(WorldCellModel cellModel)
        {
            _selectedWorldCellsModels = new[] { cellModel };
        }

        private void OnWorldItemUnselected()
        {
            _selectedWorldCellsModels = null;
        }

        private void OnWorldBuildingCellsRangeSelected(WorldCellsRangeModel rangeModel)
        {
            // A null range, or a range without a cell list, leaves the previous selection in place
            // rather than clearing it.
            if (rangeModel?.Cells == null)
            {
                return;
            }

            // Copied into a new array, so later changes to the range's list do not change which
            // cells the flip buttons act on.
            _selectedWorldCellsModels = rangeModel.Cells.ToArray();
        }

        private void OnWorldBuildingCellsRangeUnselected()
        {
            _selectedWorldCellsModels = null;
        }

        private void OnZoomInButtonClicked()
        {
            float cameraZoom = Camera.main.orthographicSize;

            // A smaller orthographic size zooms in. For example, 9 becomes 8, and at 8 the clamp
            // in SetCameraZoom keeps it at 8.
            cameraZoom -= 1;

            SetCameraZoom(cameraZoom);
        }

        private void OnZoomOutButtonClicked()
        {
            float cameraZoom = Camera.main.orthographicSize;

            cameraZoom += 1;

            SetCameraZoom(cameraZoom);
        }

        private void OnFlipHorizontallyButtonClicked()
        {
            if (_selectedWorldCellsModels == null)
            {
                return;
            }

            // Each cell's flag is toggled on its own, so a mixed selection stays mixed rather than
            // all cells taking one state.
            for (int i = 0; i < _selectedWorldCellsModels.Length; i++)
            {
                var isFlippedHorizontally = _selectedWorldCellsModels[i].Flippable.IsFlippedHorizontally;
                _selectedWorldCellsModels[i].Flippable.SetIsFlippedHorizontally(!isFlippedHorizontally);
            }
        }

        private void OnFlipVerticallyButtonClicked()
        {
            if (_selectedWorldCellsModels == null)
            {
                return;
            }

            for (int i = 0; i < _selectedWorldCellsModels.Length; i++)
            {
                var isFlippedVertically = _selectedWorldCellsModels[i].Flippable.IsFlippedVertically;
                _selectedWorldCellsModels[i].Flippable.SetIsFlippedVertically(!isFlippedVertically);
            }
        }

        private void OnSaveWorldButtonClicked()
        {
            WorldSaveLoadManager.Save(_gridView.Data);
        }

        private void OnLoadWorldButtonClicked()
        {
            GlobalEventsHelper.InvokeOnOpenLoadWorldPanel();
        }

        private void SetCameraZoom(float cameraZoom)
        {
            Camera.main.orthographicSize = Mathf.Clamp(cameraZoom, minimumCameraZoom, maximumCameraZoom);
        }

        /// <summary>
        /// Button listeners follow the component's enabled state, whereas the tool and helper
        /// subscriptions last from Initialize until OnDestroy.
        /// </summary>
        private void OnEnable()
        {
            zoomInButton.onClick.AddListener(OnZoomInButtonClicked);
            zoomOutButton.onClick.AddListener(OnZoomOutButtonClicked);
            flipHorizontallyButton.onClick.AddListener(OnFlipHorizontallyButtonClicked);
            flipVerticallyButton.onClick.AddListener(OnFlipVerticallyButtonClicked);
            saveWorldButton.onClick.AddListener(OnSaveWorldButtonClicked);
            loadWorldButton.onClick.AddListener(OnLoadWorldButtonClicked);
            aiGenerationButton.onClick.AddListener(OnGenerateAIButtonClicked);
        }

        private void OnDisable()
        {
            zoomInButton.onClick.RemoveListener(OnZoomInButtonClicked);
            zoomOutButton.onClick.RemoveListener(OnZoomOutButtonClicked);
            flipHorizontallyButton.onClick.RemoveListener(OnFlipHorizontallyButtonClicked);
            flipVerticallyButton.onClick.RemoveListener(OnFlipVerticallyButtonClicked);
            saveWorldButton.onClick.RemoveListener(OnSaveWorldButtonClicked);
            loadWorldButton.onClick.RemoveListener(OnLoadWorldButtonClicked);
            aiGenerationButton.onClick.RemoveListener(OnGenerateAIButtonClicked);
        }

        private void OnBeginDrag(PointerEventData pointerEventData)
        {
            if (_currentActiveTool == null)
            {
                return;
            }

            _currentActiveTool.OnBeginDrag(pointerEventData);
        }

        private void OnDrag(PointerEventData pointerEventData)
        {
            if (_currentActiveTool == null)
            {
                return;
            }

            _currentActiveTool.OnDrag(pointerEventData);
        }

        private void OnEndDrag(PointerEventData pointerEventData)
        {
            if (_currentActiveTool == null)
            {
                return;
            }

            _currentActiveTool.OnEndDrag(pointerEventData);
        }

        /// <summary>
        /// Every toggle change first sends an unselection event for the previously active tool. It
        /// then makes the toggled tool active if it turned on, or leaves no active tool if a toggle
        /// turned off.
        /// </summary>
        private void OnToolToggleValueChanged(bool value, BaseWorldBuildingTool tool)
        {
            if (_currentActiveTool != null)
            {
                _currentActiveTool.InvokeUnselectionEvent();
            }

            _currentActiveTool = value ? tool : null;

            if (_currentActiveTool != null)
            {
                // The drag helper object is switched on only for tools that take drags, and
                // raycasting through UI is set per tool. With no active tool, both keep their last
                // state.
                _uiDragHelper.gameObject.SetActive(_currentActiveTool.SupportDragging);
                _raycastHelper.SetCanRaycastThroughUI(_currentActiveTool.CanRaycastThroughUI);
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < tools.Length; i++)
            {
                tools[i].OnToggleValueChangedEvent -= OnToolToggleValueChanged;
            }

            // Mirrors the subscriptions made in Initialize, so the helpers and the static global
            // events keep no reference to a destroyed controller.
            _raycastHelper.OnObjectHitEvent -= OnCellClicked;

            _uiDragHelper.OnBeginDragEvent -= OnBeginDrag;
            _uiDragHelper.OnDragEvent -= OnDrag;
            _uiDragHelper.OnEndDragEvent -= OnEndDrag;

            GlobalEventsHelper.OnWorldBuildingCellsRangeSelectedEvent -= OnWorldBuildingCellsRangeSelected;
            GlobalEventsHelper.OnWorldBuildingCellsRangeUnselectedEvent -= OnWorldBuildingCellsRangeUnselected;
            GlobalEventsHelper.OnWorldItemSelectedEvent -= OnWorldItemSelected;
            GlobalEventsHelper.OnWorldItemUnselectedEvent -= OnWorldItemUnselected;
        }

        private void OnCellClicked(GameObject cellGameObject)
        {
            if (_currentActiveTool == null)
            {
                return;
            }

            // The hit object may be a child of the cell, so its parents are searched; hits on
            // anything without a WorldCellView are ignored.
            WorldCellView hitView = cellGameObject.GetComponentInParent<WorldCellView>();

            if (hitView == null)
            {
                return;
            }

            _currentActiveTool.ManageClickedCell(hitView);
        }

        private void OnGenerateAIButtonClicked()
        {
            GlobalEventsHelper.InvokeOnOpenAIGeneration();
        }
    }
}
