/*
 * Connects the scene's object pools to remote image services and turns their responses into
 * textures and sprites. Start wires the generation dialog's Next and per-pool buttons, and Init
 * must run before Next can advance. LoadImage picks a route: semantic search first with generation
 * for the misses, the two-stage colour-change pipeline, or the diffusion endpoint, optionally
 * after a description request rewrites the prompt. Each network coroutine posts hand-built JSON,
 * waits for the reply, decodes a base64 image into a Texture2D and fills parallel texture and
 * base64 arrays that go to a LoadImageCallback. The generatingNow flag is set by the generation
 * coroutines and read by the Next button.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using TMPro;

public class PipelineRequester : MonoBehaviour
{
    [SerializeField] SpriteGenerateDialog spriteGenerateDialog;
    /// <summary>
    /// Loaded in Awake from Resources; UpdateTextureForAllOfType reads per-type input images, sizes
    /// and object names from it.
    /// </summary>
    public PipelineInfoData pipelineInfoData { get; private set; }

    /// <summary>
    /// Gates both the button wiring in Start and the setting of poolsLength in Init.
    /// </summary>
    [SerializeField] public bool stepByStep = true;
    [SerializeField] private bool initializeIt = true;
    /// <summary>
    /// Stays -1 until Init runs with stepByStep on, so before that the Next check 0 &lt; -1 fails
    /// and clicks do nothing.
    /// </summary>
    private int poolsLength = -1;
    /// <summary>
    /// Index of the last pool started by Next; -1 means none yet.
    /// </summary>
    private int currentPool = -1;
    [SerializeField] private int maxCount;
    [SerializeField] private GameObject buttonPrefab;
    /// <summary>
    /// True while GenerateImage or GetColourChangeHandler runs; only the Next button checks it, and
    /// per-pool buttons ignore it.
    /// </summary>
    private bool generatingNow = false;
    /// <summary>
    /// Pools started from their own buttons; Next skips these. Each button disables itself after
    /// one click, so an index is normally added once.
    /// </summary>
    private List<int> generatedPoolIndices = new List<int>();

    public IBiome CurrentBiome { get; set; }

    public string GetPromptText => spriteGenerateDialog.promptInput.text;
    public bool GetIsMultiTarget => spriteGenerateDialog.multiSelectToggle.isOn;
    /// <summary>
    /// Uses the dialog's model URL, falls back to a built-in default when it is null or empty, and
    /// prefixes the CORS proxy when ConstantVars.useCors is set.
    /// </summary>
    public string GetAIUrl {
        get {
            string modelUrl = spriteGenerateDialog.getModelURL();
            string url = String.IsNullOrEmpty(modelUrl) ? "https://ai.example/predictions" : modelUrl;
            return ConstantVars.useCors ? ConstantVars.CORS_URL + url : url;
        }
    }

    [SerializeField] public GameObject customPrefab;
    /// <summary>
    /// Picks a pool uniformly, because the integer Random.Range excludes its upper bound, then
    /// defers to that pool's own random choice. Expects at least one pool.
    /// </summary>
    public ObjPoolData.ObjectToPool GetRandomObject {
        get {
            int i = UnityEngine.Random.Range(0, objectPools.Count);
            ObjectPool pool = objectPools[i];
            return pool.getRandomObject;
        }
    }

    /// <summary>
    /// Flattens every pool into EditObjectData entries that carry pool and object indices, the same
    /// pair GetSelectedObject takes back. Each pooled object is expected to have a SpriteRenderer.
    /// </summary>
    public List<EditObjectData> GetAllObjects {
        get {
            List<EditObjectData> datas = new List<EditObjectData>();
            for (int i = 0; i < objectPools.Count; i++) {
                var poolObjects = objectPools[i].getObjects;
                for (int j = 0; j < poolObjects.Length; j++)
                    datas.Add(new EditObjectData {
                        sprite = poolObjects[j].obj.GetComponent<SpriteRenderer>().sprite,
                        poolIndex = i,
                        objectIndex = j,
                        name = poolObjects[j].obj.name,
                        category = poolObjects[j].obj.tag
                    });
            }
            return datas;
        }
    }
    /// <summary>
    /// The pair (-1, -1) selects customPrefab with a zero offset, matching what GetObjectIndexes
    /// returns when no name matches. Any other pair indexes the pool data directly, without range
    /// checks.
    /// </summary>
    public ObjPoolData.ObjectToPool GetSelectedObject (int poolIndex, int objectIndex) {
        if (poolIndex == -1 && objectIndex == -1) {
            return new ObjPoolData.ObjectToPool {
                obj = customPrefab,
                offset = Vector3.zero
            };
        }
        return objectPools[poolIndex].data.objectsToPool[objectIndex];
    }
    /// <summary>
    /// Linear scan in pool order, then object order; the first object whose cleaned name equals
    /// name wins.
    /// </summary>
    public (int, int) GetObjectIndexes (string name) {
        for (int i = 0; i < objectPools.Count; i++) {
            for (int j = 0; j < objectPools[i].data.objectsToPool.Length; j++) {
                if (objectPools[i].data.objectsToPool[j].obj.GetCleanName() == name)
                    return (i, j);
            }
        }
        return (-1, -1);
    }

    public static PipelineRequester Instance;
    /// <summary>
    /// Stores the static Instance, so if several components exist the last one to wake is the one
    /// kept.
    /// </summary>
    private void Awake() {
        Instance = this;
        pipelineInfoData = Resources.Load<PipelineInfoData>("Forest/DefaultPipelineInfoData");
    }
    public List<ObjectPool> objectPools;

    #region Events
    /// <summary>
    /// The textures and b64Strings arrays run parallel to the requested sprites; a slot whose
    /// request failed stays null.
    /// </summary>
    public delegate void LoadImageCallback ( TextureObject[] textures, string[] b64Strings );
    public delegate void GetDescriptionCallback (string description);
    #endregion

    #region API

    private void Start () { 
        // With initializeIt off, no dialog buttons are wired.
        if (!initializeIt) return;

        #region Generate Data
        if (stepByStep) {
            // Without a button container in the dialog, neither Next nor the pool buttons get
            // listeners.
            if (spriteGenerateDialog.buttonLocation != null) {
                TMP_InputField input = spriteGenerateDialog.promptInput;
                spriteGenerateDialog.currentText.text = "Press Next to start Generating!";
                spriteGenerateDialog.nextButton.onClick.AddListener(() => {
                    if (generatingNow) return;

                    // Skips pools already started from their own buttons. Example: currentPool -1
                    // and generatedPoolIndices {0, 1} move currentPool to 1, so the click then
                    // generates pool 2.
                    while (generatedPoolIndices.Contains(currentPool + 1)) {
                        currentPool++;
                    }

                    // Once the last pool has been started, further clicks do nothing.
                    if (currentPool + 1 < poolsLength) {
                        currentPool++;
                        spriteGenerateDialog.currentText.text = "Generating: " + objectPools[currentPool].data.name;
                        // The prompt is the user's text plus the pool name; with an empty input
                        // field an empty prompt is sent.
                        objectPools[currentPool].GenerateTextures(!String.IsNullOrEmpty(input.text) ? input.text + " " + objectPools[currentPool].data.name : "");
                    }
                });

                for (int i = 0; i < objectPools.Count; i++) {
                    GameObject poolButton = Instantiate(buttonPrefab, spriteGenerateDialog.buttonLocation);
                    poolButton.name = objectPools[i].data.name;
                    Button button = poolButton.GetComponentInChildren<Button>();
                    Text text = poolButton.GetComponentInChildren<Text>();
                    text.text = objectPools[i].data.name;
                    // Copies the loop index because the lambda would otherwise capture the single
                    // shared loop variable and see its final value.
                    int poolIndex = i;
                    button.onClick.AddListener(() => {
                        // Recorded so Next skips this pool; disabling the button blocks a second
                        // click.
                        generatedPoolIndices.Add(poolIndex);
                        button.enabled = false;
                        objectPools[poolIndex].GenerateTextures(!String.IsNullOrEmpty(input.text) ? input.text + " " + objectPools[poolIndex].data.name : "");
                    });
                }
            }
        }
        #endregion
    }

    private void Update () {
        // Pressing B reopens the generation dialog after it has been hidden.
        if (Input.GetKeyDown(KeyCode.B)) {
            spriteGenerateDialog.gameObject.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// Stores the biome and, in step-by-step mode, sets poolsLength, which enables Next. The
    /// biome's own Init runs last, so the current biome is already in place for it.
    /// </summary>
    public void Init ( IBiome biome ) {
        CurrentBiome = biome;
        if (stepByStep) {
            poolsLength = objectPools.Count;
        }

        CurrentBiome.Init();
    }


    #region AI Generation

    /// <summary>
    /// generation step
    /// </summary>
    /// <param name="spriteNames">names of the sprites generating</param>
    /// <param name="input">sprite to finetune</param>
    /// <param name="prompts">prompts to generate with</param>
    /// <param name="callback">function to return generated texture</param>
    public void LoadImage (string[] spriteNames, string[] input, (int, int)[] wH, string prompts, LoadImageCallback callback, string type, string split = "none", float guidance_scale = 7.5f, float strength = 0.8f, string req_type = "asset", bool bypassSemantic = false) {
        // Semantic search route: looks up stored images first and sends only the misses to
        // generation.
        if(ConstantVars.USE_SEMANTIC_SEARCH && !bypassSemantic) {
            // An empty MapType or "1" maps to forest; any other value maps to dungeon.
            string mapType = (string.IsNullOrEmpty(ArgumentReader.Instance.MapType) || ArgumentReader.Instance.MapType == "1") ? "forest" : "dungeon";
            List<string> queries = new List<string>();
            // One query per sprite, all with the same text: map type plus the prompt.
            for(int j = 0; j < spriteNames.Length; j++) {
                queries.Add(mapType + " " + prompts);
            }
            Debug.Log(queries.Count + "- " + spriteNames.Length);
            // Returned textures line up with spriteNames; a null entry is a miss.
            SemanticDB.Instance.GetImages(queries.ToArray(), spriteNames, wH, spriteNames, (textures, b64Strings) => {
                List < string > leftSpriteNames = new List<string> ();
                List < string > leftInputs = new List<string> ();
                List < (int, int) > leftSizes = new List<(int, int)> ();
                queries = new List<string>();
                // Gathers each miss with its input image and size, keeping their relative order
                // for the merge below.
                for (int i = 0; i < textures.Length; i++) {
                    if (textures[i] == null) {
                        leftSpriteNames.Add(spriteNames[i]);
                        leftInputs.Add(input[i]);
                        leftSizes.Add(wH[i]);
                        queries.Add(mapType + " " + prompts);
                    }
                }

                if (leftSpriteNames.Count > 0) {
                    // Recurses with bypassSemantic true so the misses go straight to generation.
                    LoadImage (leftSpriteNames.ToArray(), leftInputs.ToArray(), leftSizes.ToArray(), prompts, (generated, generatedB64) => {
                        // Fills null slots in order from the generated results. Example: textures
                        // [A, null, C, null] and generated [X, Y] give [A, X, C, Y]; k only
                        // advances on a filled slot.
                        for (int i = 0, k = 0; i < textures.Length; i++)
                            if (textures[i] == null) { textures[i] = generated[k]; b64Strings[i] = generatedB64[k++]; }
                        // Fires only if the inner call reaches its callback; when AI is disabled
                        // the inner call returns early and nothing is reported.
                        callback.Invoke(textures, b64Strings);
                    }, type, split, guidance_scale, strength, req_type, bypassSemantic = true);
                }
                else {
                    callback.Invoke(textures, b64Strings);
                }
            });
            
        } else {
            // With AI disabled the method returns without invoking the callback.
            if (!spriteGenerateDialog.aiIsEnabled()) {
                return;
            }
            // Shows the raw prompt against the first sprite name, so spriteNames must not be empty
            // here.
            spriteGenerateDialog.ShowGeneratedPrompt(spriteNames[0], prompts);

            bool colourChanger = spriteGenerateDialog.isColourChangerOn();
            // The colour-change route passes type as the object and the prompt as the adjective.
            if (colourChanger) {
                StartCoroutine(GetColourChangeHandler(spriteGenerateDialog.getModelURL(), ConstantVars.REM_BG_URL, spriteNames, input, type, prompts, wH, callback));
            } else {
                if (spriteGenerateDialog.ShowGeneratedPromptToggle.isOn) {
                    // The description result replaces the prompt for generation, and on a failed
                    // request the callback returns the type string instead.
                    GetDescription(type, prompts, (description) => {
                        // Unity's overloaded null check guards against the dialog being destroyed
                        // while the description request was in flight.
                        if (spriteGenerateDialog) {
                            if (spriteGenerateDialog.ShowGeneratedPromptToggle.isOn) {
                                spriteGenerateDialog.ShowGeneratedPrompt(spriteNames[0], description);
                            }
                        }
                        StartCoroutine(GenerateImage(GetAIUrl, spriteNames, input, wH, description, callback, split, guidance_scale, strength, req_type));
                    });
                } else {
                    // With the toggle off, the prompt is sent unchanged.
                    StartCoroutine(GenerateImage(GetAIUrl, spriteNames, input, wH, prompts, callback, split, guidance_scale, strength, req_type));
                }
            }
        }
    }

    /// <summary>
    /// Single-sprite variant. Unlike the array overload it never shows the raw prompt, and its
    /// generation route always requests a description first.
    /// </summary>
    public void LoadImage (string spriteName, string input, (int, int)[] wH, string prompts, LoadImageCallback callback, string type, string split = "none", float guidance_scale = 7.5f, float strength = 0.8f, string req_type = "asset", bool bypassSemantic = false) {
        if (ConstantVars.USE_SEMANTIC_SEARCH && !bypassSemantic) {
            string mapType = (string.IsNullOrEmpty(ArgumentReader.Instance.MapType) || ArgumentReader.Instance.MapType == "1") ? "forest" : "dungeon";
            // The whole wH array goes to the search, and the loop below indexes it by result
            // position.
            SemanticDB.Instance.GetImages(new string[] { mapType + " " + prompts}, new string[] { spriteName }, wH , new string[] { spriteName }, (textures, b64Strings) => {
                List<string> leftSpriteNames = new List<string>();
                List<string> leftInputs = new List<string>();
                List<(int, int)> leftSizes = new List<(int, int)>();
                List<string> queries = new List<string>();
                for (int i = 0; i < textures.Length; i++) {
                    if (textures[i] == null) {
                        leftSpriteNames.Add(spriteName);
                        leftInputs.Add(input);
                        leftSizes.Add(wH[i]);
                        queries.Add(mapType + " " + prompts);
                    }
                }

                if (leftSpriteNames.Count > 0) {
                    // Misses are sent with the caller's callback, so the caller receives only the
                    // generated results, not a merge with the found ones.
                    LoadImage(leftSpriteNames.ToArray(), leftInputs.ToArray(), leftSizes.ToArray(), prompts, callback, type, split, guidance_scale, strength, req_type, bypassSemantic = true);
                }
                else {
                    Debug.Log("calling callback");
                    // Reached only when every slot was found by semantic search.
                    callback.Invoke(textures, b64Strings);
                }
            });
            
        } else {
            if (!spriteGenerateDialog.aiIsEnabled()) {
                return;
            }
            bool colourChanger = spriteGenerateDialog.isColourChangerOn();
            if (colourChanger) {
                StartCoroutine(GetColourChangeHandler(spriteGenerateDialog.getModelURL(), ConstantVars.REM_BG_URL, new string[] { spriteName }, new string[] { input }, type, prompts, wH, callback));
            } else {
                // The description replaces the prompt even when the prompt display toggle is off.
                GetDescription(type, prompts, (description) => {
                    if (spriteGenerateDialog) {
                        if (spriteGenerateDialog.ShowGeneratedPromptToggle.isOn) {
                            spriteGenerateDialog.ShowGeneratedPrompt(spriteName, description);
                        }
                    }
                    StartCoroutine(GenerateImage(GetAIUrl, new string[] { spriteName }, new string[] { input }, wH, description, callback, split, guidance_scale, strength, req_type));
                });
            }
        }
    }

    /// <summary>
    /// Requests a description only to display it; no image is generated.
    /// </summary>
    public void GenerateDescription (string type, string prompts, string spriteName) {
        if (!spriteGenerateDialog.aiIsEnabled()) {
            return;
        } else
            GetDescription(type, prompts, (description) => {
                if (spriteGenerateDialog.ShowGeneratedPromptToggle.isOn) {
                    spriteGenerateDialog.ShowGeneratedPrompt(spriteName, description);
                }
            });
    }
    /// <summary>
    /// Requests run one after another, one per input image, and results are reported together at
    /// the end.
    /// </summary>
    public IEnumerator GenerateImage (string url, string[] spriteNames, string[] input, (int, int)[] wH, string prompts, LoadImageCallback callback, string split = "none", float guidance_scale = 7.5f, float strength = 0.8f, string req_type = "asset") {
        // The dialog's model choice overrides the req_type passed by the caller.
        if (spriteGenerateDialog.isElnenoModel()) {
            req_type = "asset";
        } else if (spriteGenerateDialog.isTileModel()) {
            req_type = "tile";
        }
        
        generatingNow = true;
        // Arrays are sized by input, so spriteNames and wH must be at least as long.
        TextureObject[] textures = new TextureObject[input.Length];
        string[] b64Strings = new string[input.Length];
        for (int i = 0; i < input.Length; i++) {
            UnityWebRequest web = new UnityWebRequest(url, "POST");
            // Floats and prompts go through JsonConvert.ToString, which quotes and escapes them,
            // while input, split and req_type are inserted raw and must not contain quotes. The
            // seed comes from Random.Range(1, 1000), so it lies between 1 and 999.
            string _toSend = "{\"input\":{\"guidance_scale\":" + JsonConvert.ToString(guidance_scale) + ",\"input\":\"" + input[i] + "\",\"prompts\":" + JsonConvert.ToString(prompts) + ",\"split\":\"" + split + "\",\"strength\":" + JsonConvert.ToString(strength) + ",\"req_type\":\"" + req_type + "\",\"width\":" + wH[i].Item1 + ",\"height\":" + wH[i].Item2 + ",\"seed\":" + UnityEngine.Random.Range(1, 1000) + "}}";

            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(_toSend);
            web.uploadHandler = new UploadHandlerRaw(jsonToSend);
            web.downloadHandler = new DownloadHandlerBuffer();
            web.SetRequestHeader("Content-Type", "application/json");
            web.method = "POST";
            // Yielding waits for this request before the next starts, which keeps the result
            // order.
            yield return web.SendWebRequest();
            // Any non-200 status counts as failure; the slot stays null and the loop continues.
            if (web.result == UnityWebRequest.Result.ConnectionError || web.responseCode != 200) {
                Debug.LogError(web.error);
            } else {
                string _jsonResponseString = web.downloadHandler.text;

                // Parse output to dataclass
                SDRoot img = JsonConvert.DeserializeObject<SDRoot>(_jsonResponseString);

                // Only the first string of the first file list is used.
                if (img.output.file != null && img.output.file.Count > 0 && img.output.file[0].Count > 0) {
                    string b64 = img.output.file[0][0];
                    // Drops a fixed number of leading characters (ConstantVars.B64_COUNT) before
                    // decoding; b64Strings keeps the string with those characters.
                    b64 = b64.Substring(ConstantVars.B64_COUNT);
                    byte[] bytes = Convert.FromBase64String(b64);
                    Texture2D tex = new Texture2D(wH[i].Item1, wH[i].Item2);
                    // Texture2D.LoadImage resizes the texture to the decoded image, so the
                    // requested size only sets the initial allocation.
                    tex.LoadImage(bytes);
                    textures[i] = new TextureObject { spriteName = spriteNames[i], texture = tex };
                    b64Strings[i] = img.output.file[0][0];
                }
            }

            // Dispose web
            web.Dispose();
        }
        // The callback runs before generatingNow is cleared, so Next still ignores clicks while
        // the callback executes.
        callback.Invoke(textures, b64Strings);
        generatingNow = false;
    }

    /// <summary>
    /// Two-stage per image: a colour remap request, then a background-removal request on the
    /// remapped image. A slot is filled only when both succeed.
    /// </summary>
    IEnumerator GetColourChangeHandler(string url, string url2, string[] spriteNames, string[] image, string _object, string adjective, (int, int)[] wH, LoadImageCallback callback) {
        // The model URL arrives without the proxy prefix, so it is added here for both endpoints.
        url = ConstantVars.useCors ? ConstantVars.CORS_URL + url : url;
        url2 = ConstantVars.useCors ? ConstantVars.CORS_URL + url2 : url2;
        generatingNow = true;
        TextureObject[] textures = new TextureObject[image.Length];
        string[] b64Strings = new string[image.Length];
        for (int i = 0; i < image.Length; i++) {
            UnityWebRequest web = new UnityWebRequest(url, "POST");
            // The image and object are inserted raw; only the adjective is escaped.
            string _toSend = "{\"input\":{\"image\":\"" + image[i] + "\",\"object\":\"" + _object + "\",\"adjective\":" + JsonConvert.ToString(adjective) + "}}";

            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(_toSend);
            web.uploadHandler = new UploadHandlerRaw(jsonToSend);
            web.downloadHandler = new DownloadHandlerBuffer();
            web.SetRequestHeader("Content-Type", "application/json");
            web.method = "POST";
            yield return web.SendWebRequest();
            if (web.result == UnityWebRequest.Result.ConnectionError || web.responseCode != 200) {
                Debug.LogError(web.error);
            } else {
                string _jsonResponseString = web.downloadHandler.text;

                // Parse output to dataclass
                ColourRoot root = JsonConvert.DeserializeObject<ColourRoot>(_jsonResponseString);
                // The second request runs only when the first returned a remapped image.
                if (!String.IsNullOrEmpty(root.output.remapped)) {
                    UnityWebRequest web2 = new UnityWebRequest(url2, "POST");
                    string _toSend2 = "{\"input\":{\"image\":\"" + root.output.remapped + "\"}}";

                    byte[] jsonToSend2 = new System.Text.UTF8Encoding().GetBytes(_toSend2);
                    web2.uploadHandler = new UploadHandlerRaw(jsonToSend2);
                    web2.downloadHandler = new DownloadHandlerBuffer();
                    web2.SetRequestHeader("Content-Type", "application/json");
                    web2.method = "POST";
                    yield return web2.SendWebRequest();
                    if (web2.result == UnityWebRequest.Result.ConnectionError || web2.responseCode != 200) {
                        Debug.LogError(web2.error);
                    } else {
                        string _jsonResponseString2 = web2.downloadHandler.text;

                        // Parse output to dataclass
                        BGRemRoot root2 = JsonConvert.DeserializeObject<BGRemRoot>(_jsonResponseString2);

                        // Decoded the same way as in GenerateImage, with the same prefix length
                        // removed first.
                        if (!String.IsNullOrEmpty(root2.output.remapped)) {
                            string b64 = root2.output.remapped;
                            b64 = b64.Substring(ConstantVars.B64_COUNT);
                            byte[] bytes = Convert.FromBase64String(b64);
                            Texture2D tex = new Texture2D(wH[i].Item1, wH[i].Item2);
                            tex.LoadImage(bytes);
                            textures[i] = new TextureObject { spriteName = spriteNames[i], texture = tex };
                            b64Strings[i] = root2.output.remapped;
                        }
                    }
                    // The inner request is disposed here; the outer one is disposed after this
                    // block.
                    web2.Dispose();
                }
            }

            // Dispose web
            web.Dispose();
        }
        callback.Invoke(textures, b64Strings);
        generatingNow = false;
    }

    /// <summary>
    /// Regenerates one texture and applies it to every renderer with the given object name.
    /// </summary>
    public void UpdateTextureForAllOfType(string spriteName) {
        spriteName = spriteName.GetCleanName();
        string objectName = spriteName;
        // objectName keeps digits to match renderers, while the digit-free name matches the pool.
        // Example: "Tree2" searches pool "Tree" for objects named "Tree2".
        spriteName = Regex.Replace(spriteName, @"\d", "").Trim();
        List<SpriteRenderer> rends = new List<SpriteRenderer>();
        for (int i = 0; i < objectPools.Count; i++) {
            // If several pools share the name, the last match wins.
            if (spriteName == objectPools[i].data.name) {
                rends = objectPools[i].getObjectsOfName(objectName);
            }
        }
        if (rends.Count > 0) {
            // The first renderer's tag becomes the type used for input lookup and for the prompt.
            string type = rends[0].tag;
            LoadImageCallback callback = (textures, b64Strings) => {
                (string[], string, float[], float[], string[]) input = pipelineInfoData.getAllInputImages(type);
                int index = 0;
                for (int i = 0; i < input.Item5.Length; i++) {
                    if(input.Item5[i] == objectName) {
                        index = i;
                        break;
                    }
                }
                var selectedInput = (input.Item1[index], input.Item2[index], input.Item3[index], input.Item4[index]);
                (int, int)[] wH = new (int, int)[] {(((int)selectedInput.Item3),((int)selectedInput.Item4)) };
                // Picks one returned texture at random; if that slot failed, nothing is changed.
                var texture = textures[UnityEngine.Random.Range(0, textures.Length)]?.texture;
                if (texture == null) return;
                // Passes the current sprite before it is overwritten below.
                spriteGenerateDialog.AddAIAction(spriteName, objectName, rends[0].sprite);
                for (int i = 0; i < rends.Count; i++) {
                    // Each renderer gets its own Sprite over the full texture with a centred
                    // pivot.
                    rends[i].sprite = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0.5f, 0.5f));  
                }
            };
            (string[], string, float[], float[], string[]) inputs = pipelineInfoData.getAllInputImages(type);
            // Falls back to the first entry when no object name matches.
            int index = 0;
            for (int i = 0; i < inputs.Item5.Length; i++) {
                if (inputs.Item5[i] == objectName) {
                    index = i;
                    break;
                }
            }
            // The fields are the input image and the width and height, truncated to int, so 64.7
            // becomes 64.
            var selectedInput = (inputs.Item1[index], inputs.Item2[index], inputs.Item3[index], inputs.Item4[index]);
            (int, int)[] wH = new (int, int)[] { (((int)selectedInput.Item3),((int)selectedInput.Item4)) };
            Debug.Log("dada1");
            // Uses the type as the sprite name, and the prompt is the dialog text plus the type.
            LoadImage(type, selectedInput.Item1, wH, GetPromptText + " " + type, callback, type);
        }
    }

    /// <summary>
    /// Despite the parameter names, LoadImage passes the type as prompt and the user prompt as
    /// adjective.
    /// </summary>
    public void GetDescription (string prompt, string adjective, GetDescriptionCallback callback) {
        StartCoroutine(GetDescriptionHandler(ConstantVars.useCors ? ConstantVars.CORS_URL + ConstantVars.DESCRIPTION_MODEL_URL : ConstantVars.DESCRIPTION_MODEL_URL, prompt, adjective, callback));
    }

    IEnumerator GetDescriptionHandler (string url, string prompt, string adjective, GetDescriptionCallback callback) {
        UnityWebRequest web = new UnityWebRequest(url, "POST");
        // The first value is sent raw as the filename; the adjective is escaped.
        string _toSend = "{\"input\":{\"filename\":\"" + prompt + "\",\"adjective\":" + JsonConvert.ToString(adjective) + "}}";

        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(_toSend);
        web.uploadHandler = new UploadHandlerRaw(jsonToSend);
        web.downloadHandler = new DownloadHandlerBuffer();
        web.SetRequestHeader("Content-Type", "application/json");
        web.method = "POST";

        yield return web.SendWebRequest();

        // On failure prompt keeps its incoming value, so the callback still fires with that value
        // as the description.
        if (web.result == UnityWebRequest.Result.ConnectionError || web.responseCode != 200)
            Debug.LogError(web.error);
        else {
        string _jsonResponseString = web.downloadHandler.text;

        // Parse output to dataclass
        DescRoot root = JsonConvert.DeserializeObject<DescRoot>(_jsonResponseString);

        prompt = root.output.description;
        }
        // Dispose web
        web.Dispose();
        // Runs on success and on failure, so callers always continue.
        callback.Invoke(prompt);
    }

    public void DoTargetUpdate (SpriteRenderer lastRend, string spriteName) {
        spriteGenerateDialog.DoTargetMake(lastRend, spriteName);
    }

    /// <summary>
    /// Text-only generation: the callback receives the texture and the base64 string as returned.
    /// </summary>
    public void GenerateWithText(string prompt, int width, int height, Action < (Texture2D, string)> callback) {
        StartCoroutine(GenerateWithTextRoutine(prompt, width, height, callback));
    }

    IEnumerator GenerateWithTextRoutine(string prompt, int width, int height, Action<(Texture2D, string)> callback) {
        string url = ConstantVars.useCors ? ConstantVars.CORS_URL + ConstantVars.TEMP_AI_URL : ConstantVars.TEMP_AI_URL;
        float guidance_scale = 7.5f;
        float strength = 0.8f;
        // Fixed reference image and request type; unlike GenerateImage the body carries no seed.
        string input = "https://cdn.example/attachments/sprite_0.png";
        string split = "none"; 
        string req_type = "wassy_txt";
        UnityWebRequest web = new UnityWebRequest(url, "POST");
        string _toSend = "{\"input\":{\"guidance_scale\":" + JsonConvert.ToString(guidance_scale) + ",\"input\":\"" + input + "\",\"prompts\":" + JsonConvert.ToString(prompt) + ",\"split\":\"" + split + "\",\"strength\":" + JsonConvert.ToString(strength) + ",\"req_type\":\"" + req_type + "\",\"width\":" + width + ",\"height\":" + height + "}}";

        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(_toSend);
        web.uploadHandler = new UploadHandlerRaw(jsonToSend);
        web.downloadHandler = new DownloadHandlerBuffer();
        web.SetRequestHeader("Content-Type", "application/json");
        web.method = "POST";
        yield return web.SendWebRequest();
        // On failure, or when no file comes back, the callback is never invoked.
        if (web.result == UnityWebRequest.Result.ConnectionError || web.responseCode != 200) {
            Debug.LogError(web.error);
        } else {
            string _jsonResponseString = web.downloadHandler.text;

            // Parse output to dataclass
            SDRoot img = JsonConvert.DeserializeObject<SDRoot>(_jsonResponseString);

            if (img.output.file != null && img.output.file.Count > 0 && img.output.file[0].Count > 0) {
                string b64 = img.output.file[0][0];
                b64 = b64.Substring(ConstantVars.B64_COUNT);
                byte[] bytes = Convert.FromBase64String(b64);
                Texture2D texture = new Texture2D(width,height);
                texture.LoadImage(bytes);
                // The texture is resized by LoadImage, and the string is passed back without its
                // prefix removed.
                callback.Invoke((texture,
                    img.output.file[0][0]
                    ));
            }
        }

        // Dispose web
        web.Dispose();
    }
    #endregion
}
