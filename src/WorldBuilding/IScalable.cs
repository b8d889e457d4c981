using UnityEngine;

namespace WorldBuilding
{
    /// <summary>
    /// Marks a prefab that has a Scalable
    /// </summary>
    public interface IScalable
    {
        public Scalable Scalable { get; }
    }
}
