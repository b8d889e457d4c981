/*
 * Shows the loaded sprite on a UI Image; sorting order requests fall through to the base no-op.
 */
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;

namespace UI.SpriteDisplayers
{
    public class ImageSpriteDisplayer : BaseSpriteDisplayer
    {
        #region INSPECTOR

        [SerializeField] private Image image;

        #endregion

        #region METHODS

        protected override void SetSprite(Sprite sprite)
        {
            image.sprite = sprite;
            // Keeps the sprite's aspect ratio inside the Image rect instead of stretching it.
            image.preserveAspect = true;
        }
        
        public override void SetColor(Color color)
        {
            image.color = color;
        }

        public override Color GetColor()
        {
            return image.color;
        }
        
        #endregion
    }
}
