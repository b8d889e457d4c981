/*
 * Shows the loaded sprite on a world-space SpriteRenderer, the one displayer here that applies
 * sorting order.
 */
using UnityEngine;

namespace UI.SpriteDisplayers
{
    public class SpriteRendererSpriteDisplayer : BaseSpriteDisplayer
    {
        #region INSPECTOR
        
        [SerializeField] private SpriteRenderer spriteRenderer;
        #endregion
        
        #region METHODS

        protected override void SetSprite(Sprite sprite)
        {
            spriteRenderer.sprite = sprite;
        }

        public override void SetColor(Color color)
        {
            spriteRenderer.color = color;
        }

        public override Color GetColor()
        {
            return spriteRenderer.color;
        }

        public override void SetSortingOrder(int sortingOrder)
        {
            base.SetSortingOrder(sortingOrder);
            
            // The renderer's sortingOrder decides which sprite draws on top where sprites in the
            // same sorting layer overlap.
            spriteRenderer.sortingOrder = sortingOrder;
        }
        #endregion
    }
}
