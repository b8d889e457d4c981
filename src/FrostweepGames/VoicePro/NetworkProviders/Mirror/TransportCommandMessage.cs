/*
 * Mirror network message carrying a sender, a string payload and a send-to-all flag.
 */
using Mirror;
using FrostweepGames.VoicePro.NetworkProviders.Mirror;
using UnityEngine;

namespace FrostweepGames.VoicePro.NetworkProviders.Mirror
{
    public struct TransportCommandMessage : NetworkMessage
    {
        public string sender;
        public string data;
        public bool targetAll;
    }
}
