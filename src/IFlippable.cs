using UnityEngine;

/// <summary>
/// Marks an object that has a Flippable.
/// </summary>
public interface IFlippable
{
    public Flippable Flippable { get; }
}
