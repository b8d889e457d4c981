/*
 * Relays Unity's drag callbacks for the UI element it sits on as C# events, so other code can
 * react to drag start, movement and end without implementing the handler interfaces. With no
 * subscriber, each callback does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Helpers.Raycast
{
    public class UIDragHelper : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event Action<PointerEventData> OnBeginDragEvent;
        
        public event Action<PointerEventData> OnDragEvent;

        public event Action<PointerEventData> OnEndDragEvent;
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            OnBeginDragEvent?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
           OnDragEvent?.Invoke(eventData); 
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnEndDragEvent?.Invoke(eventData);
        }
    }
}
