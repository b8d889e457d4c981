/*
 * Enums for container direction and the tile layer kinds: tiles, props, monsters.
 */
namespace DungeonProcGen.Generate
{
    internal enum ContainerDirection
    {
        horizontal, 
        vertical
    }

    internal enum TileLayer
    {
        tiles,
        props,
        monsters
    }
}
