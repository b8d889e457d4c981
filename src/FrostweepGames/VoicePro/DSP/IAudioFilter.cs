/*
 * Audio filter contracts: byte-in, frame-out filters, in-place filters over short samples, and
 * two-way filters that also receive played speaker samples.
 */
using System;
using UnityEngine;

namespace FrostweepGames.VoicePro.DSP
{
    public interface IAudioFilter
    {
        void Write(byte[] sampleData);
        /// <summary>
        /// Fills the given frame and reports through moreFrames whether another read can follow.
        /// </summary>
        bool Read(Array frame, out bool moreFrames);

        string InstanceName { get; set; }
    }
    public interface IAudioInplaceFilter
    {
        void Filter(short[] sampleData);
        string InstanceName { get; set; }
    }

    public interface IAudioTwoWayFilter : IAudioFilter
    {
        void RegisterFramePlayed(byte[] speakerSample);
    }
}
