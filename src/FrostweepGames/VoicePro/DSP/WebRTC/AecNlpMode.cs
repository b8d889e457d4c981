/*
 * Enum of the three WebRTC echo cancellation NLP modes: conservative, moderate, aggressive.
 */
namespace FrostweepGames.VoicePro.DSP.WebRTC
{
    using UnityEngine;
    using static FrostweepGames.VoicePro.DSP.WebRTC.NoiseSuppressionNative;
    public enum AecNlpMode
    {
        KAecNlpConservative,
        KAecNlpModerate,
        KAecNlpAggressive
    }
}
