/*
 * Base for components that show a sprite looked up by a string key, leaving how sprite, color and
 * sorting order are applied to subclasses.
 */
using UI.Abstract;
using UnityEngine;

namespace UI.SpriteDisplayers
{
    public abstract class BaseSpriteDisplayer : BaseDataView<string>
    {
        #region METHODS

        protected override void OnInitialized()
        {
            base.OnInitialized();
            
            RefreshSprite();
        }
        
        private async void RefreshSprite()
        {
            // A null, empty or whitespace key clears the sprite and makes it fully transparent.
            if (string.IsNullOrWhiteSpace(Data))
            {
                SetSprite(null);
                SetColor(Color.clear);
                return;
            }
            
            var data = Data;
            var sprite = await SpriteLoader.LoadSprite(data);
            
            // After the await, drops the result if the component was destroyed or a newer key
            // arrived; with keys "a" then "b" set before "a" loads, the "a" sprite is discarded.
            if (this == null || Data != data)
            {
                return;
            }

            SetSprite(sprite);
            SetColor(Color.white);
        }
        
        #endregion

        #region ABSTRACT METHODS

        protected abstract void SetSprite(Sprite sprite);
        
        public abstract void SetColor(Color color);
        
        public abstract Color GetColor();
        
        #endregion

        #region VIRTUAL METHODS

        /// <summary>
        /// No-op by default, so displayers without a sorting order ignore the request.
        /// </summary>
        public virtual void SetSortingOrder(int sortingOrder)
        {
            
        }

        #endregion
    }
}
