// The start scene (`Start`): the login, the avatar screen with its avatar button prefab and error toast, and the
// scene selector, with blank art.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// SpriteGenerator shares AvatarScreen with AvatarAPIHandler. The generate button object
        /// exists before the generator so it can be passed in, but its Button and listener are
        /// added after, since the listener needs the generator. The preview and loading UI start
        /// hidden.
        /// </summary>
        static void Start()
        {
            Add<EventSystem>(Make("EventSystem"));
            Add<AutoLogin>(Make("AutoLogin"));

            GameObject screen = Make("AvatarScreen");
            Add<AvatarAPIHandler>(screen);
            GameObject toast = Make("ErrorToast", screen);
            Add<ToastMessage>(toast, ("messageText", Add<TextMeshProUGUI>(toast)));
            GameObject preview = Make("AvatarPreview", screen);
            Add<Image>(preview);
            preview.SetActive(false);
            GameObject loading = Make("LoadingUI", screen);
            loading.SetActive(false);
            GameObject generate = Make("GenerateButton", screen);
            var generator = Add<SpriteGenerator>(screen, ("promptField", Add<TMP_InputField>(Make("PromptInput", screen))),
                ("content", Make("Content", screen)), ("buttonPrefab", AvatarButtonPrefab()), ("avatarPreview", preview),
                ("loadingUI", loading), ("generateButton", generate), ("errorToast", toast));
            Add<Button>(generate).onClick.AddListener(generator.GenerateAvatar);
            Add<Button>(Make("PlayButton", screen)).onClick.AddListener(generator.Play);

            GameObject selector = Make("SceneSelector");
            // The three buttons are children of the selector object and are passed to
            // SceneSelector without any listener here.
            Add<SceneSelector>(selector, ("forestButton", Add<Button>(Make("ForestButton", selector))),
                ("dungeonButton", Add<Button>(Make("DungeonButton", selector))), ("gameButotn", Add<Button>(Make("EmptyWorldButton", selector))));
        }

        // The avatar list's button: its click selects the avatar it shows in its AvatarDisplay child.
        static GameObject AvatarButtonPrefab()
        {
            GameObject button = Make("AvatarButton");
            Add<Image>(button);
            var avatarButton = Wire(Add<AvatarButton>(button));
            // The click uses a persistent listener aimed at this object's own AvatarButton, so
            // copies made from the asset keep it. Listeners added with AddListener at runtime are
            // not serialized and would not carry over.
            Add<Button>(button).onClick.AddPersistentListener(avatarButton.Select);
            Add<Image>(Make("AvatarDisplay", button));
            EngineLoop.MakeAsset(button);
            return button;
        }
    }
}
