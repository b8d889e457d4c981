/*
 * Complex number struct for native interop; sequential layout keeps im before re in memory.
 */
namespace FrostweepGames.VoicePro.DSP.WebRTC
{
    using System.Runtime.InteropServices;
    using UnityEngine;
    using static FrostweepGames.VoicePro.DSP.WebRTC.NoiseSuppressionNative;
    [StructLayout(LayoutKind.Sequential)]
    public struct Complex
    {
        public float im;
        public float re;
    }
}
