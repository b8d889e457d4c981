/*
 * Connects a voice recorder and listener to mute buttons with icons, a microphone picker and a
 * debug echo toggle. Each frame it polls whether the recorder is recording and, on a change, sends
 * a TalkMessage over the network if connected. Incoming talk messages are applied to their player
 * through SetTalkMessage.
 */
using FrostweepGames.Plugins.Native;
using Mirror;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VoiceManager : MonoBehaviour
{
    [SerializeField] private FrostweepGames.VoicePro.Recorder recorder;
    [SerializeField] private FrostweepGames.VoicePro.Listener listener;
    [SerializeField] private Image micImg;
    [SerializeField] private Image speakersImg;
    [SerializeField] private Sprite micOn;
    [SerializeField] private Sprite micOff;
    [SerializeField] private Sprite speakersOn;
    [SerializeField] private Sprite speakersOff;
    [SerializeField] private TMP_Dropdown microphonesDropdown;
    [SerializeField] private Button refreshMicrophonesButton;
    [SerializeField] private Toggle debugEchoToggle;

    /// <summary>
    /// This flag drives the listener and the speaker icon, while the next one drives the recorder
    /// and the microphone icon.
    /// </summary>
    private bool _isVoiceMuted;
    private bool _isAudioMuted;
    /// <summary>
    /// Starts true, so the first frame without recording counts as a change and reports false.
    /// </summary>
    public bool IsTalking = true;

    public static VoiceManager Instance;
    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        refreshMicrophonesButton.onClick.AddListener(RefreshMicrophonesButtonOnClickHandler);
        microphonesDropdown.onValueChanged.AddListener(MicrophoneDropdownOnValueChanged);
        debugEchoToggle.onValueChanged.AddListener(DebugEchoToggleValueChanged);

        recorder.RecordFailedEvent += RecordFailedEvent;
        // Both flags start false, so listening and recording start, and then the first available
        // microphone is selected.
        SetListener(_isVoiceMuted);
        SetRecorder(_isAudioMuted);
        RefreshMicrophonesButtonOnClickHandler();
    }

    private void Update()
    {
        bool isTalkingState = GetTalkingState();
        // Messages go out only on transitions. If the client is offline, the new state is still
        // stored, so that transition is not sent later.
        if (IsTalking != isTalkingState)
        {
            IsTalking = isTalkingState;
            if (NetworkClient.isConnected)
            {
                NetworkClient.Send(new TalkMessage()
                {
                    IsTalking = isTalkingState
                });
            }
        }

    }

    private bool GetTalkingState()
    {
        return recorder.recording;
    }

    private void RecordFailedEvent(string error)
    {
        print("RecordFailedEvent: " + error);
    }
    public void ToggleListener()
    {
        _isVoiceMuted = !_isVoiceMuted;
        SetListener(_isVoiceMuted);
    }
    public void ToggleRecorder()
    {
        _isAudioMuted = !_isAudioMuted;
        SetRecorder(_isAudioMuted);
    }

    private void SetListener(bool isMuted)
    {
        if (isMuted)
        {
            listener.StopListen();
        }
        else
        {
            listener.StartListen();
        }

        speakersImg.sprite = isMuted ? speakersOff : speakersOn;
    }
    private void SetRecorder(bool isMuted)
    {
        if (isMuted)
        {
            recorder.StopRecord();
        }
        else
        {
            recorder.StartRecord();
        }

        micImg.sprite = isMuted ? micOff : micOn;
    }
    private void DebugEchoToggleValueChanged(bool status)
    {
        recorder.debugEcho = status;
    }
    private void MicrophoneDropdownOnValueChanged(int index)
    {
        // The index maps directly into the device list because the options are built from that
        // same list in order.
        if (CustomMicrophone.HasConnectedMicrophoneDevices())
        {
            recorder.SetMicrophone(CustomMicrophone.devices[index]);
        }
    }
    private void RefreshMicrophonesButtonOnClickHandler()
    {
        recorder.RefreshMicrophones();
        microphonesDropdown.ClearOptions();
        microphonesDropdown.AddOptions(CustomMicrophone.devices.ToList());

        // After a refresh the recorder switches to the first device, if any device is connected.
        if (CustomMicrophone.HasConnectedMicrophoneDevices())
        {
            recorder.SetMicrophone(CustomMicrophone.devices[0]);
        }
    }
    public void SetTalkMessage(TalkMessage msg)
    {
        msg.player.SetTalkState(msg.IsTalking);
    }
}
