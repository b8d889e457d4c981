/*
 * Sizes and places a UI rectangle between two corner points, and shows or hides it through
 * canvas-group alpha, starting hidden.
 */
using UnityEngine;

namespace UI
{
	public class SelectionFrame : MonoBehaviour
	{
		[SerializeField] private CanvasGroup canvasGroup;
		private RectTransform _rectTransform;
		private void Awake()
		{
			_rectTransform = GetComponent<RectTransform>();
			SetVisible(false);
		}
		public void SetVisible(bool value)
		{
			canvasGroup.alpha = value ?  1 : 0;
		}
		public void SetCorners(Vector2 selectionBottomLeftCorner, Vector2 selectionTopRightCorner)
		{
			// Absolute differences keep the size positive if the corners arrive swapped, so (0,0)
			// and (4,2) give centre (2,1) and size 4x2.
			Vector2 centerPosition = Vector2.Lerp(selectionBottomLeftCorner, selectionTopRightCorner, 0.5f);

			float width = Mathf.Abs(selectionTopRightCorner.x - selectionBottomLeftCorner.x);
			float height = Mathf.Abs(selectionTopRightCorner.y - selectionBottomLeftCorner.y);
			Vector2 sizeDelta = new Vector2(width, height);

			_rectTransform.anchoredPosition = centerPosition;
			_rectTransform.sizeDelta = sizeDelta;
		}
	}
}
