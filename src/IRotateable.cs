using UnityEngine;

/// <summary>
/// Marks an object that has a Rotateable.
/// </summary>
public interface IRotateable
{
    public WorldBuilding.Rotateable Rotateable { get; }
}
