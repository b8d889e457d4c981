using UnityEngine;

namespace FrostweepGames.VoicePro
{
    /// <summary>
    /// Uses for creating network adapter.
    /// </summary>
    public interface INetworkActor
    {
        string Id { get; }
        string Name { get; }
        bool IsAdmin { get; }
        NetworkActorInfo Info { get; }
    }
}
