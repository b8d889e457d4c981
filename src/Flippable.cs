/*
 * Stores horizontal and vertical flip flags, serialized as FH and FV, with setters that raise a
 * per-flag change event.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class Flippable
{
    [JsonProperty(PropertyName = "FH")]
    public bool IsFlippedHorizontally;
    [JsonProperty(PropertyName = "FV")]
    public bool IsFlippedVertically;

    public event Action OnIsFlippedHorizontallyChangedEvent;
    public event Action OnIsFlippedVerticallyChangedEvent;

    public void SetIsFlippedHorizontally(bool value)
    {
        // Fires even if the value is unchanged, and writing the field directly skips the event.
        IsFlippedHorizontally = value;
        OnIsFlippedHorizontallyChangedEvent?.Invoke();
    }

    public void SetIsFlippedVertically(bool value)
    {
        IsFlippedVertically = value;
        OnIsFlippedVerticallyChangedEvent?.Invoke();
    }
}
