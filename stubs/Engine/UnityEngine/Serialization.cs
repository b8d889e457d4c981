// Stand-in for the UnityEngine.Serialization namespace (imported by the game, nothing in it used).
namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker { }
}
