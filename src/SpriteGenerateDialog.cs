/*
 * Requests generated sprites from PipelineRequester, applies them to matching sprite renderers in
 * its object pools and saves them through AIDB. There are two paths. DoTargetMake arms a single
 * target renderer for DoTargetGenerate. With no target, multi-select mode uses the input image
 * chosen in the dropdown for doGenerate. Both paths end in DoHandleGeneration once the save
 * returns an id. Undo and redo swap sprites through two stacks of AIActions. When the local player
 * has a SyncEditing component, undo, redo and sprite assignment go through it instead of being
 * done locally.
 */
using Mirror;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpriteGenerateDialog : MonoBehaviour
{
    /// <summary>
    /// Remembers the prompt toggle state while dropdown value 1 forces it off, so it can be
    /// restored when another value is picked.
    /// </summary>
    private bool _prevPromptVal = false;
    /// <summary>
    /// Blocks further generate clicks while a request is pending; it is set only when the AI toggle
    /// is on and cleared when the callback runs.
    /// </summary>
    private bool _generating = false;
    public Button backButton;
    public Button nextButton;
    public Text currentText;
    public Toggle enableAI;
    public Transform buttonLocation;
    public TMP_InputField promptInput;
    public Toggle multiSelectToggle;
    public Toggle useCORS;
    public TMP_Dropdown aiUrlDropdown;
    public Toggle ShowGeneratedPromptToggle;
    public GameObject generatedPromptObj;
    public TMP_Text generatedPromptText;
    public Image inputImage;
    public Image outputImage;
    public TMP_Dropdown inputImagesDropdown;
    public Button generateButton;
    public TMP_Text secondaryInputText;
    public TMP_Text outputText;
    public Toggle aiENableToggle;
    public Button undoButton;
    public Button redoButton;
    public Button generateDescriptionButton;
    [SerializeField] private InputImageObj[] inputImages;
    /// <summary>
    /// Each record names a pool, an object and a sprite to swap back in; undo and redo exchange
    /// that sprite with the current one, so one record serves both directions.
    /// </summary>
    private Stack<AIActions> _actions = new Stack<AIActions>();
    private Stack<AIActions> _undoneActions = new Stack<AIActions>();
    /// <summary>
    /// Target armed by DoTargetMake; ClearDoTargetMake resets it on back, on input image change and
    /// on each new DoTargetMake.
    /// </summary>
    private SpriteRenderer _lastRend;
    private string _spriteName;

    void Start()
    {
        // The dialog starts hidden; DoTargetMake is what shows it.
        gameObject.SetActive(false);
        // Appends one dropdown option per configured input image, in array order, then selects the
        // first and shows its preview.
        List<TMP_Dropdown.OptionData> newOptions = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < inputImages.Length; i++)
        {
            newOptions.Add(new TMP_Dropdown.OptionData(inputImages[i].Name));
        }
        inputImagesDropdown.AddOptions(newOptions);
        inputImagesDropdown.value = 0;
        SetInputImage();

        _prevPromptVal = ShowGeneratedPromptToggle.isOn;
        aiUrlDropdown.onValueChanged.AddListener((int a) => {
            colourChangeToggleUpdate();
        });
        // While dropdown value 1 is selected, any attempt to turn the prompt toggle on is reverted
        // at once.
        ShowGeneratedPromptToggle.onValueChanged.AddListener((bool a) => {
            if (aiUrlDropdown.value == 1)
                ShowGeneratedPromptToggle.isOn = false;
        });
        // Clearing the target here means a later generate click falls back to the multi-select
        // path.
        backButton.onClick.AddListener(() =>
        {
            ClearDoTargetMake();
            gameObject.SetActive(false);
        });
        inputImagesDropdown.onValueChanged.AddListener(
        (int a) =>
        {
            ClearDoTargetMake();
            SetInputImage();
        });
        // A live target takes priority. Otherwise generation runs only in multi-select mode, and
        // otherwise the click does nothing. A destroyed renderer tests as false here.
        generateButton.onClick.AddListener(() =>
        {
            if (_generating) return;
            if (_lastRend)
                DoTargetGenerate();
            else if (multiSelectToggle.isOn)
                doGenerate();
        });
        undoButton.onClick.AddListener(
        () =>
        {
            // With SyncEditing present, undo is delegated with true (redo passes false) and the
            // local stacks are not touched.
            SyncEditing syncEditing = NetworkClient.localPlayer.GetComponent<SyncEditing>();
            if (syncEditing)
            {
                syncEditing.DoAction(true);
                return;
            }
            if (_actions.Count > 0)
            {
                AIActions action = _actions.Pop();
                List<SpriteRenderer> objects = new List<SpriteRenderer>();
                // The loop does not break, so if several pools share the name, the last one wins.
                for (int i = 0; i < PipelineRequester.Instance.objectPools.Count; i++)
                {
                    if (action.PoolName == PipelineRequester.Instance.objectPools[i].data.name)
                    {
                        objects = PipelineRequester.Instance.objectPools[i].getObjectsOfName(action.ObjectName);
                    }
                }
                // If no renderer matches, the popped action is discarded rather than moved to the
                // redo stack.
                if (objects.Count > 0)
                {
                    // Swap example: the renderers show B and the action holds A. After undo they
                    // show A and the action holds B, and it moves to the redo stack; redo reverses
                    // this.
                    Sprite currentSprite = objects[0].sprite;
                    for (int i = 0; i < objects.Count; i++)
                    {
                        objects[i].sprite = action.PrevSprite;
                    }
                    outputImage.sprite = action.PrevSprite;
                    action.PrevSprite = currentSprite;
                    _undoneActions.Push(action);
                }
            }
        });
        redoButton.onClick.AddListener(
        () =>
        {
            SyncEditing syncEditing = NetworkClient.localPlayer.GetComponent<SyncEditing>();
            if (syncEditing)
            {
                syncEditing.DoAction(false);
                return;
            }
            if (_undoneActions.Count > 0)
            {
                AIActions action = _undoneActions.Pop();
                List<SpriteRenderer> objects = new List<SpriteRenderer>();
                for (int i = 0; i < PipelineRequester.Instance.objectPools.Count; i++)
                {
                    if (action.PoolName == PipelineRequester.Instance.objectPools[i].data.name)
                    {
                        objects = PipelineRequester.Instance.objectPools[i].getObjectsOfName(action.ObjectName);
                    }
                }
                if (objects.Count > 0)
                {
                    Sprite currentSprite = objects[0].sprite;
                    for (int i = 0; i < objects.Count; i++)
                    {
                        objects[i].sprite = action.PrevSprite;
                    }
                    outputImage.sprite = action.PrevSprite;
                    action.PrevSprite = currentSprite;
                    _actions.Push(action);
                }
            }
        });

        // The description button is optional and is wired only if assigned.
        if (generateDescriptionButton)
        {
            generateDescriptionButton.onClick.AddListener(() =>
            {
                // Asks for a text description of the selected input image, using its type and name
                // together with the current prompt.
                InputImageObj input = getInputData();
                PipelineRequester.Instance.GenerateDescription(input.Type, promptInput.text, input.Name);
            });
        }
    }

    void doGenerate()
    {
        // Returns early when the selected dropdown text matches no configured input image.
        InputImageObj input = getInputData();
        if (input == null) return;
        // With the AI toggle off, _generating stays false, so clicks are not blocked while the
        // request runs.
        _generating = aiIsEnabled();
        // Runs when textures arrive. It picks one at random, shows it, records undo, saves it, and
        // then applies it to every pooled object with the input's name.
        PipelineRequester.LoadImageCallback loadImageCallback = (TextureObject[] textures, string[] b64Strings) =>
        {
            _generating = false;
            (string[] inputImages, string reqType, float[] widths, float[] heights, string[] names) = PipelineRequester.Instance.pipelineInfoData.getAllInputImages(input.Type);
            int selectedInputIndex = 0;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == input.Name)
                {
                    selectedInputIndex = i;
                    break;
                }
            }

            (string inputImageUrl, char tiletype, float width, float height) = (inputImages[selectedInputIndex], reqType[selectedInputIndex], widths[selectedInputIndex], heights[selectedInputIndex]);
            (int, int)[] inputSize = new (int, int)[] { ((int)width, (int)height) };
            // The integer overload excludes the upper bound, so four textures give an index from 0
            // to 3. The same index selects the matching base64 string for saving.
            int index = UnityEngine.Random.Range(0, textures.Length);
            if (textures[index] == null) return;
            Texture2D texture = textures[index].texture;

            // Wraps the whole texture in a sprite with a centred pivot.
            Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            outputImage.sprite = sprite;

            List<SpriteRenderer> rends = new List<SpriteRenderer>();
            for (int i = 0; i < PipelineRequester.Instance.objectPools.Count; i++)
            {
                // The pool name is the input name with its digits removed and trimmed, so "Tree 2"
                // matches the pool "Tree".
                if (Regex.Replace(input.Name, @"\d", string.Empty).Trim() == PipelineRequester.Instance.objectPools[i].data.name)
                    rends = PipelineRequester.Instance.objectPools[i].getObjectsOfName(input.Name);
            }

            // The undo record stores the renderers' sprite before replacement, and nothing is
            // recorded or saved when no renderer matched.
            if (rends.Count > 0)
            {
                // Save the last made item in undo with the previous sprite
                _actions.Push(new AIActions(Regex.Replace(input.Name, @"\d", string.Empty).Trim(), input.Name, rends[0].sprite));
                // Saving is asynchronous from this code's view; the sprites are applied only
                // inside the callback, once a sprite id exists.
                AIDB.Instance.SaveSprite("1234", b64Strings[index], 1, sprite.texture.width, sprite.texture.height,
                    rends[0].gameObject.GetCleanName(), "1", (SpriteId spriteId) =>
                    {
                        Debug.Log("rends " + rends.Count + " - " + spriteId.id + " - " + sprite);
                        DoHandleGeneration(rends, spriteId, sprite);
                    });
            }
        };

        (string[] inputImages, string reqType, float[] widths, float[] heights, string[] names) = PipelineRequester.Instance.pipelineInfoData.getAllInputImages(input.Type);
        int selectedInputIndex = 0;
        // Finds the pipeline entry whose name equals the input's name; if none does, index 0 is
        // used.
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i] == input.Name)
            {
                selectedInputIndex = i;
                break;
            }
        }

        (string inputImageUrl, char tiletype, float width, float height) = (inputImages[selectedInputIndex], reqType[selectedInputIndex], widths[selectedInputIndex], heights[selectedInputIndex]);
        (int, int)[] inputSize = new (int, int)[] { ((int)width, (int)height) };
        print("dada2");
        // Sends the request with the selected input's own URL, the prompt text and the computed
        // size; the callback above handles the result.
        PipelineRequester.Instance.LoadImage(input.Name, input.URL, inputSize, promptInput.text, loadImageCallback, input.Type, "none", 7.5f, 0.8f, "asset", false);
    }

    /// <summary>
    /// Shows the preview of the first input image whose name equals the selected option text; if
    /// none matches, the preview is left unchanged.
    /// </summary>
    private void SetInputImage()
    {
        string name = inputImagesDropdown.options[inputImagesDropdown.value].text;
        for (int i = 0; i < inputImages.Length; i++)
        {
            if (inputImages[i].Name == name)
            {
                inputImage.sprite = inputImages[i].InputImage;
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first configured input image whose name equals the selected option text, or null
    /// when none does.
    /// </summary>
    public InputImageObj getInputData()
    {
        string name = inputImagesDropdown.options[inputImagesDropdown.value].text;
        for (int i = 0; i < inputImages.Length; i++)
        {
            if (inputImages[i].Name == name)
            {
                return inputImages[i];
            }
        }
        return null;
    }

    private void colourChangeToggleUpdate()
    {
        if (aiUrlDropdown.value == 1)
        {
            _prevPromptVal = ShowGeneratedPromptToggle.isOn;
            ShowGeneratedPromptToggle.isOn = false;
        }
        else
        {
            ShowGeneratedPromptToggle.isOn = _prevPromptVal;
        }
    }

    public string getModelURL()
    {
        int val = aiUrlDropdown.value;
        // Values 0 and 2 share the model URL; every other value maps to the colour shift URL.
        if (val == 0 || val == 2) // If the value is Elneno Model or Tile (Replace)
        {
            return ConstantVars.MODEL_URL;
        }
        return ConstantVars.COLOUR_SHIFT_URL; // Colour Changer
    }

    public bool aiIsEnabled() {
        return aiENableToggle.isOn;
    }

    public bool isColourChangerOn() {
        return aiUrlDropdown.value == 1;
    }

    public bool isTileModel()
    {
        return aiUrlDropdown.value == 2;
    }

    public bool isElnenoModel()
    {
        return aiUrlDropdown.value == 0;
    }

    private void Update()
    {
        // Each K press flips the visibility of the buttons' container.
        if (Input.GetKeyDown(KeyCode.K))
        {
            buttonLocation.gameObject.SetActive(!buttonLocation.gameObject.activeSelf);
        }
    }

    #region External Scripts

    public void ShowGeneratedPrompt(string inputText, string text)
    {
        // Digits are stripped from the incoming text before the prompt is prepended, so "Rock 3"
        // shows as the prompt followed by " Rock".
        inputText = promptInput.text + " " + Regex.Replace(inputText, @"\d", string.Empty).Trim();
        secondaryInputText.text = inputText;
        outputText.text = text;
    }

    public void CloseGeneratedPrompt()
    {
        generatedPromptText.text = string.Empty;
    }

    public void AddAIAction(string poolName, string objectName, Sprite prevSprite)
    {
        _actions.Push(new AIActions(poolName, objectName, prevSprite));
    }

    /// <summary>
    /// Setting the dropdown value can fire its listener, which clears the target. The target is
    /// therefore cleared and assigned only after the dropdown is updated; the other order would
    /// lose it.
    /// </summary>
    public void DoTargetMake(SpriteRenderer lastRend, string spriteName)
    {
        for (int i = 0; i < inputImagesDropdown.options.Count; i++)
        {
            if (inputImagesDropdown.options[i].text == spriteName)
            {
                inputImagesDropdown.value = i;
                break;
            }
        }
        gameObject.SetActive(true);
        ClearDoTargetMake();
        _lastRend = lastRend;
        _spriteName = spriteName;
    }

    /// <summary>
    /// Generates for the armed target. The renderer's tag serves as the pipeline type, the first
    /// input image of that type is always used, and the prompt is the requester's prompt text
    /// followed by the type.
    /// </summary>
    private void DoTargetGenerate()
    {
        // Copied into locals so the callback still has the target even if ClearDoTargetMake runs
        // before the response arrives.
        SpriteRenderer rend = _lastRend;
        string spriteName = _spriteName;
        GameObject refObject = rend.gameObject;
        string type = refObject.tag;
        _generating = aiIsEnabled();

        PipelineRequester.LoadImageCallback loadImageCallback = (TextureObject[] textures, string[] b64Strings) =>
        {
            _generating = false;
            (string[] inputImages, string reqType, float[] widths, float[] heights, string[] names) =
            PipelineRequester.Instance.pipelineInfoData.getAllInputImages(type);
            (string inputImageUrl, char tiletype, float width, float height) = (inputImages[0], reqType[0], widths[0], heights[0]);
            (int, int)[] inputSize = new (int, int)[] { ((int)width, (int)height) };
            int index = UnityEngine.Random.Range(0, textures.Length);
            if (textures[index] == null) return;

            Texture2D texture = textures[index].texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            // The cleaned name is kept as the object name, and its digit-free form is the pool
            // name, so "Bush 4" gives the pool "Bush".
            spriteName = spriteName.GetCleanName();
            string objectName = spriteName;
            spriteName = Regex.Replace(spriteName, @"\d", string.Empty).Trim();
            _actions.Push(new AIActions(spriteName, objectName, rend.sprite));

            outputImage.sprite = sprite;
            TilePlacement tilePlacement = (TilePlacement)WorldBuilder.Instance.CurrentBiome;
            AIDB.Instance.SaveSprite("1234", b64Strings[index], 1, sprite.texture.width, sprite.texture.height,
                rend.gameObject.GetCleanName(), "1", (SpriteId spriteId) =>
                {
                    DoHandleGeneration(new List<SpriteRenderer> { rend }, spriteId, sprite);
                });
        };

        (string[] inputImages, string reqType, float[] widths, float[] heights, string[] names) =
            PipelineRequester.Instance.pipelineInfoData.getAllInputImages(type);
        (string inputImageUrl, char tiletype, float width, float height) = (inputImages[0], reqType[0], widths[0], heights[0]);
        (int, int)[] inputSize = new (int, int)[] { ((int)width, (int)height) };
        print("dada3");
        PipelineRequester.Instance.LoadImage(_spriteName, inputImageUrl, inputSize, PipelineRequester.Instance.GetPromptText + " " + type, loadImageCallback, type, "none", 7.5f, 0.8f, "asset", false);
    }

    /// <summary>
    /// Requires at least one renderer, since the first one names the object. doGenerate checks the
    /// count and DoTargetGenerate passes exactly one.
    /// </summary>
    private void DoHandleGeneration(List<SpriteRenderer> rends, SpriteId spriteId, Sprite sprite)
    {
        SyncEditing syncEditing = NetworkClient.localPlayer.GetComponent<SyncEditing>();
        List<AIData> aiData = new List<AIData>();
        string objectName = rends[0].gameObject.GetCleanName();
        TilePlacement tilePlacement = (TilePlacement)WorldBuilder.Instance.CurrentBiome;
        // Each renderer's position is stored with the new sprite id in the current biome. The
        // sprite is set locally only when there is no SyncEditing.
        for (int i = 0; i < rends.Count; i++)
        {
            if (!syncEditing) rends[i].sprite = sprite;
            tilePlacement.SetCustomSpriteId(rends[i].gameObject.GetCleanName(), rends[i].transform.position.x, rends[i].transform.position.y, spriteId.id);
            aiData.Add(new AIData(rends[i].transform.position.x, rends[i].transform.position.y));
        }
        // With SyncEditing, every position is sent in one call as a JSON list along with the
        // object name and sprite id.
        if (syncEditing) syncEditing.EditAITexture(JsonConvert.SerializeObject(aiData), objectName, spriteId.id);
    }

    private void ClearDoTargetMake()
    {
        _lastRend = null;
        _spriteName = string.Empty;
    }
    #endregion
}
