/*
 * Marks a model that can be placed in the world grid.
 */
namespace WorldBuilding
{
    public interface IWorldPlaceable
    {
    }
}
