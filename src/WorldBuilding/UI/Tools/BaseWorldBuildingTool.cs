/*
 * Base class for the world-building tools. A UI Toggle turns each tool on or off, and while a tool
 * is on it highlights the cell under the cursor every frame. The controller calls Initialize to
 * hand over the grid and raycast helper, then routes clicks and drags to the virtual hooks, which
 * subclasses override. Turning the toggle on subscribes OnUpdate to the shared per-frame event,
 * and turning it off unsubscribes it, so only an active tool raycasts for hover. Subclasses set
 * CanHighlightCells to false to pause hover highlighting during a drag.
 */
using Helpers;
using Helpers.Events;
using Helpers.Raycast;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WorldBuilding.UI.Tools
{
    public abstract class BaseWorldBuildingTool : MonoBehaviour
    {
        /// <summary>
        /// Raised after OnSelected or OnUnselected has run, with the new toggle value and this
        /// tool, so a listener sees the tool already set up or torn down.
        /// </summary>
        public event Action<bool, BaseWorldBuildingTool> OnToggleValueChangedEvent;

        [SerializeField]
        private Toggle toggle = default;
        [SerializeField]
        private bool supportDragging = default;
        [SerializeField]
        private bool canRaycastThroughUI = default;

        /// <summary>
        /// Cell whose highlight this tool last turned on; the reference can stay set after that
        /// highlight has been switched off.
        /// </summary>
        private WorldCellModel _currentHighlightedCellModel;
        public bool SupportDragging => supportDragging;

        public bool CanRaycastThroughUI => canRaycastThroughUI;

        protected WorldGridView GridView { get; private set; }
        protected RaycastHelper RaycastHelper { get; private set; }

        public void Initialize(WorldGridView gridView, RaycastHelper raycastHelper)
        {
            GridView = gridView;
            RaycastHelper = raycastHelper;
        }

        /// <summary>
        /// Passing null only clears the old highlight; tools do this when a drag starts or ends.
        /// </summary>
        protected void SetCurrentHighlightedCellModel(WorldCellModel cellModel)
        {
            _currentHighlightedCellModel?.Highlightable.SetIsSelected(false);
            _currentHighlightedCellModel = cellModel;
            _currentHighlightedCellModel?.Highlightable.SetIsSelected(true);
        }

        public virtual void ManageClickedCell(WorldCellView cellView) { }

        public virtual void OnBeginDrag(PointerEventData pointerEventData) { }

        public virtual void OnDrag(PointerEventData pointerEventData) { }

        public virtual void OnEndDrag(PointerEventData pointerEventData) { }

        public virtual void InvokeSelectionEvent() { }

        /// <summary>
        /// Runs once per frame while subscribed; it dereferences RaycastHelper, so Initialize must
        /// have run before the tool is selected.
        /// </summary>
        private void OnUpdate()
        {
            if (!CanHighlightCells)
            {
                return;
            }

            var cellGameObject = RaycastHelper.GetObjectBelowCursor();

            if (cellGameObject == null)
            {
                _currentHighlightedCellModel?.Highlightable.SetIsSelected(false);
                return;
            }

            // The hit may be a child object of the cell, so the view is searched for upward from
            // it.
            WorldCellView hitView = cellGameObject.GetComponentInParent<WorldCellView>();

            if (hitView == null)
            {
                _currentHighlightedCellModel?.Highlightable.SetIsSelected(false);
                return;
            }

            _currentHighlightedCellModel?.Highlightable.SetIsSelected(false);
            SetCurrentHighlightedCellModel(hitView.Data);
            _currentHighlightedCellModel.Highlightable.SetIsSelected(true);
        }

        public virtual void InvokeUnselectionEvent() { }

        private void OnToggleValueChanged(bool value)
        {
            if (value)
            {
                OnSelected();
            }
            else
            {
                OnUnselected();
            }

            OnToggleValueChangedEvent?.Invoke(value, this);
        }

        /// <summary>
        /// Setting isOn fires onValueChanged only when the value changes and the listener added in
        /// OnEnable is attached, so selecting a tool that is already on does nothing.
        /// </summary>
        public void Select()
        {
            toggle.isOn = true;
        }

        protected virtual void OnSelected()
        {
            MonoBehaviourEventsProvider.Instance.OnUpdateEvent += OnUpdate;
        }

        protected virtual void OnUnselected()
        {
            MonoBehaviourEventsProvider.Instance.OnUpdateEvent -= OnUpdate;
        }

        protected virtual void OnEnable()
        {
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        protected virtual void OnDisable()
        {
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        protected bool CanHighlightCells { get; set; } = true;
    }
}
