/*
 * Wraps a voice Speaker, logging its id on creation and its playing state whenever Update is
 * called.
 */
using FrostweepGames.VoicePro;
using UnityEngine;

public class RemoteSpeakerItem
{
    public Speaker Speaker { get; private set; }

    public RemoteSpeakerItem(Speaker speaker)
    {
        Speaker = speaker;
        Debug.Log("speaker.Id : " + speaker.Id);
    }

    public void Update()
    {
        Debug.Log(Speaker.Playing);
    }
}
