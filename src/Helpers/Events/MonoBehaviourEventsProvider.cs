/*
 * Forwards Unity's per-frame Update to OnUpdateEvent, so code that is not a MonoBehaviour can run
 * once per frame.
 */
using System;
using UnityEngine;

namespace Helpers.Events
{
    public class MonoBehaviourEventsProvider : Singleton<MonoBehaviourEventsProvider>
    {
        public event Action OnUpdateEvent;
        
        public void Update()
        {
            OnUpdateEvent?.Invoke();
        }
    }
}
