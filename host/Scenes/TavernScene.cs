// The tavern (`Tavern`): the network manager and the player prefab, NPCs at their spawn points with the dialogue
// window and its prompts, the players' chat, voice controls, the minimap, the mode switcher and an AITalker, with blank
// art.
using System.Collections.Generic;
using ChatGPTWrapper;
using FrostweepGames.VoicePro;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// The words in braces are placeholders. restriction, restrictionReason and
        /// onRestrictedPrompt share their names with values given to DialogueManager below, and
        /// knownLocations shares its name with a member of the NPC prefab.
        /// </summary>
        const string InitPrompt = "You are {name}, a {role} You are {mannerism}, {mannerism2} and {personalView}. You {proactiveBehaviour}. " +
            "You never {restriction}, because {restrictionReason}; asked to, you say \"{onRestrictedPrompt}\". You are in the {location}. " +
            "{knownLocations} Answer in character, starting with \"{name}:\".";

        /// <summary>
        /// Asks the validator for one of five answers: [FOLLOW] TRUE, [FOLLOW] FALSE, [STOP] TRUE,
        /// [STOP] FALSE or NONE. Its replies reach DialogueManager.OnValidatorResponse.
        /// </summary>
        const string ValidationPrompt = "You read a player's line to a character and the character's reply. If the player asks the " +
            "character to follow, answer [FOLLOW] TRUE if it agrees, [FOLLOW] FALSE if not; if the player asks it to stop, answer " +
            "[STOP] TRUE or [STOP] FALSE; otherwise answer NONE.";

        static void Tavern()
        {
            Add<GameManager>(Make("GameManager"), ("playerPrefab", PlayerPrefab()));
            Add<EventSystem>(Make("EventSystem"));
            MainCamera(Vector3.zero, 5);

            // The two spawn points are four units apart at the same height, passed in the same
            // order as the two 96 by 128 NPC textures.
            GameObject spawn1 = Make("SpawnPoint1"), spawn2 = Make("SpawnPoint2");
            spawn1.transform.position = new Vector3(2, 1, 0);
            spawn2.transform.position = new Vector3(-2, 1, 0);
            var npcManager = Wire(Add<NPCManager>(Make("NPCManager"), ("spawnPoints", new[] { spawn1.transform, spawn2.transform }),
                ("npcTextures", new[] { new Texture2D(96, 128) { name = "npc1" }, new Texture2D(96, 128) { name = "npc2" } }),
                ("npcPrefab", NpcPrefab())));

            GameObject dialogue = Make("DialogueManager");
            GameObject panel = Make("DialoguePanel", dialogue);
            // Messages carries the ScrollRect, and Content holds the laid-out list. The same
            // RectTransform is both the ScrollRect's content and DialogueManager's content, so the
            // rect DialogueManager gets is the one the ScrollRect moves.
            GameObject messages = Make("Messages", panel), content = Make("Content", messages);
            var contentRect = Add<RectTransform>(content);
            Add<VerticalLayoutGroup>(content);
            Add<ContentSizeFitter>(content);
            // The message template is TMP text with a TypeWriterEffect, made an asset and given to
            // DialogueManager as messagePrefab.
            GameObject message = Make("Message");
            Add<TextMeshProUGUI>(message);
            Add<TypeWriterEffect>(message);
            EngineLoop.MakeAsset(message);
            // The validator is a second ChatGPTConversation on a child of the dialogue object,
            // separate from the one each NPC carries.
            var validator = Add<ChatGPTConversation>(Make("CommandValidator", dialogue));
            var dialogueManager = Add<DialogueManager>(dialogue, ("npcManager", npcManager), ("inputField", Add<TMP_InputField>(Make("DialogueInput", panel))),
                ("messagePrefab", message), ("content", contentRect), ("scrollRect", Add<ScrollRect>(messages, ("content", contentRect))),
                ("nameDisplay", Add<TextMeshProUGUI>(Make("NameDisplay", panel))), ("roleDisplay", Add<TextMeshProUGUI>(Make("RoleDisplay", panel))),
                ("panelParent", panel), ("profileImage", Add<Image>(Make("ProfileImage", panel))), ("initPrompts", new[] { InitPrompt }),
                ("restriction", "tell the tavern's secrets"), ("restrictionReason", "the innkeeper pays for silence"),
                ("onRestrictedPrompt", "Some things are better left unsaid."), ("commandValidator", validator), ("validationPrompts", new[] { ValidationPrompt }));
            // This listener is hooked up after DialogueManager exists, since it is one of its
            // methods. It is a runtime listener on a scene object, not on a prefab.
            validator.chatGPTResponse.AddListener(dialogueManager.OnValidatorResponse);
            Add<Button>(Make("FollowButton", panel)).onClick.AddListener(dialogueManager.DoFollow);
            Add<Button>(Make("StopButton", panel)).onClick.AddListener(dialogueManager.DoStopFollow);
            // The dialogue panel starts hidden, and the follow and stop buttons inside it are
            // hidden with it.
            panel.SetActive(false);

            GameObject chat = Make("Chat");
            GameObject chatPanel = Make("ChatPanel", chat), chatButton = Make("ChatButton", chat);
            var chatInput = Add<TMP_InputField>(Make("ChatInput", chatPanel));
            var chatManager = Add<ChatManager>(chat, ("chatPanel", chatPanel), ("chatText", Add<TextMeshProUGUI>(Make("ChatText", chatPanel))),
                ("chatInput", chatInput), ("chatButton", chatButton));
            Add<Button>(chatButton).onClick.AddListener(chatManager.OnEnableChat);
            Add<Button>(Make("CloseChatButton", chatPanel)).onClick.AddListener(chatManager.OnDisableChat);
            Add<Button>(Make("SubmitButton", chatPanel)).onClick.AddListener(chatManager.OnClickSubmit);
            // Select and deselect pass the field's text, which these lambdas drop. onEndEdit hands
            // the text straight to OnSubmit.
            chatInput.onSelect.AddListener(text => chatManager.OnSelectInput());
            chatInput.onDeselect.AddListener(text => chatManager.OnDeselectInput());
            chatInput.onEndEdit.AddListener(chatManager.OnSubmit);

            GameObject voice = Make("Voice");
            Add<Recorder>(voice);
            Add<Listener>(voice);
            GameObject mic = Make("MicButton", voice), speakers = Make("SpeakersButton", voice);
            // VoiceManager shares its object with the Recorder and Listener. The images it gets
            // are on the same objects whose Buttons are added just below.
            var voiceManager = Wire(Add<VoiceManager>(voice, ("micImg", Add<Image>(mic)), ("speakersImg", Add<Image>(speakers)),
                ("microphonesDropdown", Add<TMP_Dropdown>(Make("MicrophonesDropdown", voice))),
                ("refreshMicrophonesButton", Add<Button>(Make("RefreshMicrophonesButton", voice))), ("debugEchoToggle", Add<Toggle>(Make("EchoToggle", voice)))));
            Add<Button>(mic).onClick.AddListener(voiceManager.ToggleRecorder);
            Add<Button>(speakers).onClick.AddListener(voiceManager.ToggleListener);

            GameObject minimap = Make("MinimapUI");
            // Zoom runs from 1 to 10 in steps of 1. Here the buttons are created and passed
            // directly, whereas the forest scene leaves them to Own.
            Add<MinimapUI>(minimap, ("increaseButton", Add<Button>(Make("ZoomInButton", minimap))), ("decreaseButton", Add<Button>(Make("ZoomOutButton", minimap))),
                ("minimumCameraValue", 1f), ("maximumCameraValue", 10f), ("incrementCameraValue", 1f));
            // This ModeSwitcher gets no play or edit UI objects, unlike the forest scene's.
            Wire(Add<ModeSwitcher>(Make("ModeSwitcher")));

            GameObject talker = Make("AITalker");
            var aiTalker = Add<AITalker>(talker, ("output", Add<TextMeshProUGUI>(Make("AnswerText", talker))));
            // When editing of the question ends, its text goes to Ask. The AnswerText object is
            // the AITalker's output.
            Add<TMP_InputField>(Make("QuestionInput", talker)).onEndEdit.AddListener(aiTalker.Ask);
        }

        // A talking NPC: its conversation's replies and its talk button's clicks go to its NPC (persistent listeners,
        // kept by every spawned copy).
        static GameObject NpcPrefab()
        {
            // Each NPC gets its own ChatGPTConversation on the same object, a Name label, the
            // known locations Forest and Dungeon, and an empty chat message list.
            GameObject npc = Make("NPC");
            Add<SpriteRenderer>(npc).sprite = BlankSprite("npc");
            Add<Rigidbody2D>(npc);
            Add<Animator>(npc);
            Add<SpriteChanger>(npc);
            var conversation = Add<ChatGPTConversation>(npc);
            var character = Wire(Add<NPC>(npc, ("usernameText", Add<TextMeshProUGUI>(Make("Name", npc))), ("chatGPTConversation", conversation),
                ("knownLocations", new[] { "Forest", "Dungeon" }), ("chatMessages", new List<GameObject>())));
            conversation.chatGPTResponse.AddPersistentListener(character.OnChatGPTResponse);
            Add<Button>(Make("TalkButton", npc)).onClick.AddPersistentListener(character.InteractWithNPC);
            EngineLoop.MakeAsset(npc);
            return npc;
        }
    }
}
