/*
 * Enums for float size in JSON output and JSON node kinds.
 */
namespace FrostweepGames.Plugins.SimpleJSON
{
    public enum FloatSize
    {
        Double,
        Single
    }

    public enum JObjectKind
    {
        Object,
        Array,
        String,
        Number,
        Boolean,
        Null
    }
}
