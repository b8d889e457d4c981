/*
 * Mirror network message carrying a sender, voice audio bytes and a send-to-all flag.
 */
using Mirror;
using FrostweepGames.VoicePro.NetworkProviders.Mirror;
using UnityEngine;

namespace FrostweepGames.VoicePro.NetworkProviders.Mirror
{
    public struct TransportVoiceMessage : NetworkMessage
    {
        public string sender;
        public byte[] bytes;
        public bool targetAll;
    }
}
