/*
 * One selectable row in the world load list; its toggle reports the row's WorldGridModel together
 * with the new on or off state through OnWorldSelectedEvent.
 */
using System;
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;
using WorldBuilding;

namespace UI.WorldSaveLoad
{
    public class WorldLoadItemView : BaseDataView<WorldGridModel>
    {
        #region EVENTS

        public event Action<WorldGridModel, bool> OnWorldSelectedEvent;
        
        #endregion
        
        #region INSPECTOR

        [SerializeField] private Toggle toggle;
        
        #endregion

        #region METHODS

        private void OnEnable()
        {
            // Joins the nearest parent ToggleGroup each time it is enabled, so rows spawned under
            // the same group switch one another off.
            toggle.group = GetComponentInParent<ToggleGroup>();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // The listener is removed again in OnUnInitialized.
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }
        
        private void OnToggleValueChanged(bool value)
        {
            OnWorldSelectedEvent?.Invoke(Data, value);
        }
        
        protected override void OnUnInitialized()
        {
            base.OnUnInitialized();
            
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }
        
        #endregion
    }
}
