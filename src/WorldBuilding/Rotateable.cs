/*
 * Holds a rotation value saved under "RE"; only SetRotationEuler raises the change event, while
 * writing the field directly does not.
 */
using System;
using Newtonsoft.Json;

namespace WorldBuilding
{
    [Serializable]
    public class Rotateable
    {
        public event Action OnRotationEulerChangedEvent;
        
        [JsonProperty(PropertyName = "RE")]
        public float RotationEuler;

        public void SetRotationEuler(float value)
        {
            RotationEuler = value;
            OnRotationEulerChangedEvent?.Invoke();
        }
    }
}
