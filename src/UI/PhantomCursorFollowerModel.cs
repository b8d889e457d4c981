/*
 * Immutable bundle of a sprite address, opacity, sorting order and grid-lock flag, all set once by
 * the constructor and exposed as get-only properties.
 */
namespace UI
{
    public class PhantomCursorFollowerModel
    {
        public string SpriteAddressable { get; }
        public float Opacity { get; }
        public int SortingOrder { get; }
        public bool IsGridLocked { get; }

        public PhantomCursorFollowerModel(string spriteAddressable, float opacity, int sortingOrder, bool isGridLocked)
        {
            SpriteAddressable = spriteAddressable;
            Opacity = opacity;
            SortingOrder = sortingOrder;
            IsGridLocked = isGridLocked;
        }
    }
}
