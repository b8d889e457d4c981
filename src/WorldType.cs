/*
 * The kinds of world a level can be.
 */
public enum WorldType
{
    Forest,
    Dungeon
}
