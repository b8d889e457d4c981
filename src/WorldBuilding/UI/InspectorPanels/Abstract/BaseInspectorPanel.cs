/*
 * Abstract panel base with a CanvasGroup and private Show and Hide methods that enable or disable
 * it through extension methods.
 */
using Helpers.Events;
using Extensions;
using UnityEngine;
namespace WorldBuilding.UI.InspectorPanels.Abstract
{
	public abstract class BaseInspectorPanel : MonoBehaviour
	{
		[SerializeField] private CanvasGroup canvasGroup;

		private void Show()
		{
			canvasGroup.Enable();
		}

		private void Hide()
		{
			canvasGroup.Disable();
		}
	}
}
