/*
 * Keeps one cell's collider shape: an offset, a point array and an enabled flag, serialized to
 * JSON under the short keys E, O and P. Only SetIsEnabled raises the change event; writing
 * IsEnabled directly does not.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public class CellColliderData
{
    public event Action OnIsEnabledChangedEvent;
    [JsonProperty(PropertyName = "E")]
    public bool IsEnabled = true;
    [JsonProperty(PropertyName = "O")] 
    public Vector2 Offset;
    [JsonProperty(PropertyName = "P")]
    public Vector2[] Points;

    public CellColliderData()
    {
    }

    public CellColliderData(Vector2 offset, Vector2[] points, bool isEnabled = true)
    {
        Offset = offset;
        Points = points;
        IsEnabled = isEnabled;
    }

    /// <summary>
    /// Copies offset and points only, leaving IsEnabled unchanged; the array is shared by
    /// reference, not cloned.
    /// </summary>
    public void Set(CellColliderData cellColliderData)
    {
        Offset = cellColliderData.Offset;
        Points = cellColliderData.Points;
    }

    public void SetIsEnabled(bool value)
    {
        IsEnabled = value;

        OnIsEnabledChangedEvent?.Invoke();
    }

    public bool IsValid()
    {
        return Points != null && Points.Length > 0;
    }
}
