// Stand-in for the FrostweepGames Voice Pro plugin and its native microphone (one stand-in device, no audio).
using System;
using UnityEngine;

namespace FrostweepGames.VoicePro
{
    public class Recorder : MonoBehaviour
    {
        public event Action<string> RecordFailedEvent;
        public bool recording { get; private set; }
        public bool debugEcho { get; set; }

        /// <summary>
        /// Only sets the flag here; no microphone is opened and no audio is captured, unlike the
        /// plugin.
        /// </summary>
        public void StartRecord() => recording = true;
        public void StopRecord() => recording = false;
        public void RefreshMicrophones() { }
        public void SetMicrophone(string device) { }
    }

    public class Listener : MonoBehaviour
    {
        public bool listening { get; private set; }
        public void StartListen() => listening = true;
        public void StopListen() => listening = false;
    }

    public class Speaker
    {
        public string Id { get; set; }
        public bool Playing { get; set; }
    }

    public class NetworkActorInfo { }
}

namespace FrostweepGames.VoicePro.DSP.WebRTC
{
    public static class NoiseSuppressionNative { }
}

namespace FrostweepGames.Plugins.Native
{
    public static class CustomMicrophone
    {
        public static string[] devices { get; } = { "Stand-in Microphone" };
        public static bool HasConnectedMicrophoneDevices() => devices.Length > 0;
    }
}
