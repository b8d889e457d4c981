/*
 * One entry of the object palette, named after the item's sprite: shows the sprite and reports a
 * click on the entry.
 */
using System;
using Database.Items;
using UI.Abstract;
using UI.SpriteDisplayers;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ObjectsCollectionItemView : BaseDataView<CellItem>
    {
        #region EVENTS

        public event Action<CellItem> OnClickedEvent;

        #endregion

        #region INSPECTOR

        [SerializeField] private BaseSpriteDisplayer spriteDisplayer;
        [SerializeField] private Button button;

        #endregion

        #region METHODS

        protected override void OnInitialized()
        {
            base.OnInitialized();

            gameObject.name = Data.SpriteAddressable;
            spriteDisplayer.Initialize(Data.SpriteAddressable);
        }

        private void OnButtonClicked()
        {
            OnClickedEvent?.Invoke(Data);
        }

        private void OnEnable()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnDisable()
        {
            button.onClick.RemoveListener(OnButtonClicked);
        }

        #endregion
    }
}
