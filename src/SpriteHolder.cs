/*
 * Pairs an Addressables sprite key (SA) with a sorting order (SO), raising an event from each
 * setter.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class SpriteHolder
{
    [JsonProperty(PropertyName = "SA")]
    public string SpriteAddressable;
    [JsonProperty(PropertyName = "SO")]
    public int SortingOrder;

    public event Action OnSpriteAddressableChangedEvent;
    public event Action OnSortingOrderChangedEvent;

    public bool IsEmpty()
    {
        // Null and whitespace-only keys both count as empty.
        return string.IsNullOrWhiteSpace(SpriteAddressable);
    }

    public void Clear()
    {
        // Clearing goes through the setter so listeners learn that the sprite was removed.
        SetSpriteAddressable(string.Empty);
    }

    public void SetSpriteAddressable(string value)
    {
        SpriteAddressable = value;
        OnSpriteAddressableChangedEvent?.Invoke();
    }

    public void SetSortingOrder(int value)
    {
        SortingOrder = value;
        OnSortingOrderChangedEvent?.Invoke();
    }
}
