/*
 * Gives a UI element a BoxCollider2D matching its RectTransform rect, sized once in Awake.
 */
using Extensions;
using UnityEngine;

namespace UI
{
    public class UIBoxCollider : MonoBehaviour
    {
        #region FIELDS

        private RectTransform _rectTransform;
        private BoxCollider2D _boxCollider2D;

        #endregion
        
        #region METHODS
        
        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _boxCollider2D = gameObject.AddComponentIfNotPresent<BoxCollider2D>();
            
            RefreshCollider();
        }
        
        public void SetColliderActive(bool value)
        {
            // Guards against calls made before Awake has set up the collider.
            if (_boxCollider2D)
            {
                _boxCollider2D.enabled = value;
            }
        }

        private void RefreshCollider()
        {
            if (_rectTransform)
            {
                var rectTransformRect = _rectTransform.rect;

                _boxCollider2D.size = rectTransformRect.size;
                // The offset is the rect center, which follows the pivot; a 100x50 rect pivoted at
                // its bottom-left corner has center (50, 25), so the box lines up with the drawn
                // area.
                _boxCollider2D.offset = rectTransformRect.center;
            }
        }

        #endregion
    }
}
