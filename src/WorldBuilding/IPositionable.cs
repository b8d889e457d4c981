using UnityEngine;

namespace WorldBuilding {
    /// <summary>
    /// Marks an object that has a Positionable
    /// </summary>
    public interface IPositionable
    {
        public Positionable Positionable { get; }
    }
}
