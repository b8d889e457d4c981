/*
 * Shows one object category as a toggle whose icon is the first item's sprite, or an empty address
 * for an empty category. In Awake the toggle joins the ToggleGroup found on a parent. While
 * initialized, every toggle change is forwarded together with the category model through
 * OnToggleValueChangedEvent.
 */
using System;
using System.Linq;
using Database;
using Database.Items;
using UI.Abstract;
using UI.SpriteDisplayers;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ObjectsCollectionCategoryView : BaseDataView<ObjectsCollectionCategoryModel>
    {
        public event Action<ObjectsCollectionCategoryModel, bool> OnToggleValueChangedEvent;

        [SerializeField] private BaseSpriteDisplayer spriteDisplayer;
        [SerializeField] private Toggle toggle;

        private void Awake()
        {
            toggle.group = GetComponentInParent<ToggleGroup>();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            RefreshSpriteImage();
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        protected override void OnUnInitialized()
        {
            base.OnUnInitialized();
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        public void Select()
        {
            // Setting isOn raises onValueChanged when the value changes, so Select also fires the
            // event. Selecting a toggle that is already on does not.
            toggle.isOn = true;
        }

        private void OnToggleValueChanged(bool value)
        {
            OnToggleValueChangedEvent?.Invoke(Data, value);
        }

        private void RefreshSpriteImage()
        {
            string spriteAddressable = string.Empty;
            if (Data.Items.Count > 0)
            {
                spriteAddressable = Data.Items.First().SpriteAddressable;
            }

            spriteDisplayer.Initialize(spriteAddressable);
        }
    }
}
