/*
 * Modal that lists saved worlds and lets the user confirm one to load. The open event fetches the
 * world list, spawns one WorldLoadItemView per model and subscribes to their selection events; the
 * panel tracks the selected model and makes the confirm button interactable only while one is set.
 * Confirming raises the global load event with that model and hides the panel.
 */
using System.Collections.Generic;
using System.Linq;
using Extensions;
using Helpers.Events;
using Helpers.Spawners;
using UnityEngine;
using UnityEngine.UI;
using WorldBuilding;

namespace UI.WorldSaveLoad
{
    public class WorldLoadPanel : MonoBehaviour
    {
        #region INSPECTOR

        [SerializeField] private Button backgroundButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button confirmLoadButton;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private ViewSpawner viewSpawner;

        #endregion

        #region FIELDS

        private List<WorldLoadItemView> _loadItemViews = new List<WorldLoadItemView>();
        private WorldGridModel _currentWorldGridModel = null;

        #endregion

        #region METHODS

        private void Awake()
        {
            Hide();
        }
        
        private void Show()
        {
            // Recomputes button state before the panel becomes visible.
            RefreshConfirmButtonInteractivity();
            canvasGroup.Enable();
        }

        private void Hide()
        {
            canvasGroup.Disable();
        }

        private void Initialize()
        {
            // The list arrives through a callback, so the views are rebuilt there; handlers on the
            // previous views are removed first so old rows no longer change the selection.
            WorldSaveLoadManager.GetWorldsToLoad(worldsToLoad =>
            {
                for (var i = 0; i < _loadItemViews.Count; i++)
                {
                    _loadItemViews[i].OnWorldSelectedEvent -= OnWorldSelected;
                }
                
                _loadItemViews = viewSpawner.Spawn<WorldGridModel, WorldLoadItemView>(worldsToLoad).ToList();

                for (var i = 0; i < _loadItemViews.Count; i++)
                {
                    _loadItemViews[i].OnWorldSelectedEvent += OnWorldSelected;
                }
            });
        }

        private void OnWorldSelected(WorldGridModel gridModel, bool isSelected)
        {
            // Each check compares against the current model, so toggle event order doesn't matter:
            // switching from A to B may send (A, false) then (B, true), giving null then B, or (B,
            // true) then (A, false), giving B and keeping it since A is no longer current.
            if (_currentWorldGridModel == gridModel && !isSelected)
            {
                _currentWorldGridModel = null;
            }

            if (_currentWorldGridModel != gridModel && isSelected)
            {
                _currentWorldGridModel = gridModel;
            }

            RefreshConfirmButtonInteractivity();
        }

        private void RefreshConfirmButtonInteractivity()
        {
            // Keeps the button unclickable while nothing is selected, so the button does not raise
            // the load event with null.
            confirmLoadButton.interactable = _currentWorldGridModel != null;
        }
        
        #endregion

        #region EVENTS

        private void OnOpenLoadWorldPanel()
        {
            Initialize();
            Show();
        }

        
        private void OnConfirmLoadButtonClicked()
        {
            GlobalEventsHelper.InvokeOnWorldToLoadConfirmed(_currentWorldGridModel);
            Hide();
        }

        private void OnBackgroundButtonClicked()
        {
            Hide();
        }

        private void OnCloseButtonClicked()
        {
            Hide();
        }
        
        private void OnEnable()
        {
            confirmLoadButton.onClick.AddListener(OnConfirmLoadButtonClicked);
            backgroundButton.onClick.AddListener(OnBackgroundButtonClicked);
            closeButton.onClick.AddListener(OnCloseButtonClicked);

            // Listens for the open event only while enabled; Hide leaves the object active, so a
            // hidden panel still responds.
            GlobalEventsHelper.OnOpenLoadWorldPanelEvent += OnOpenLoadWorldPanel;
        }
        
        private void OnDisable()
        {
            confirmLoadButton.onClick.RemoveListener(OnConfirmLoadButtonClicked);
            backgroundButton.onClick.RemoveListener(OnBackgroundButtonClicked);
            closeButton.onClick.RemoveListener(OnCloseButtonClicked);
            
            GlobalEventsHelper.OnOpenLoadWorldPanelEvent -= OnOpenLoadWorldPanel;
        }

        #endregion
    }
}
