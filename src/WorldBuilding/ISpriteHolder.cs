using UnityEngine;

namespace WorldBuilding
{
    /// <summary>
    /// Marks an object that has a SpriteHolder
    /// </summary>
    public interface ISpriteHolder
    {
        public SpriteHolder SpriteHolder { get; }
    }
}
