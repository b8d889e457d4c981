/*
 * Holds a scale factor saved under "SM", starting at 1; only SetScaleMultiplier raises the change
 * event, a direct field write does not.
 */
using System;
using Newtonsoft.Json;

namespace WorldBuilding
{
    [Serializable]
    public class Scalable
    {
        public event Action OnScaleMultiplierChangedEvent;
        
        [JsonProperty(PropertyName = "SM")]
        public float ScaleMultiplier = 1;

        public void SetScaleMultiplier(float value)
        {
            ScaleMultiplier = value;
            OnScaleMultiplierChangedEvent?.Invoke();
        }
    }
}
