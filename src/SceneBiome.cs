/// <summary>
/// There are two kinds of biomes that can be loaded: dungeons and overworlds.
/// </summary>
public enum SceneBiome
{
    None, Forest, Dungeon
}
