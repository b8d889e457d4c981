/*
 * Stores a 2D position and a grid-lock flag, serialized as P and GL. Only position changes raise
 * an event, and the grid-lock setter notifies no one.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class Positionable
{
    [JsonProperty(PropertyName = "P")]
    public Vector2 Position;
    [JsonProperty(PropertyName = "GL")]
    public bool IsGridLocked;

    public event Action OnPositionChangedEvent;

    public void SetPosition(Vector2 value)
    {
        Position = value;
        OnPositionChangedEvent?.Invoke();
    }

    public void SetIsGridLocked(bool value)
    {
        IsGridLocked = value;
    }
}
