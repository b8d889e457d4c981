/*
 * Keeps a selected flag and raises the event on every set, even when the value is unchanged.
 */
using System;

namespace WorldBuilding
{
    public class Selectable
    {
        public bool IsSelected;
        
        public event Action OnIsSelectedChangedEvent;
        
        public void SetIsSelected(bool value)
        {
            IsSelected = value;
            OnIsSelectedChangedEvent?.Invoke();
        }
    }
}
