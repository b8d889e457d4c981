/*
 * Keeps a list of instantiated prefab copies for one ObjPoolData entry and hands them out to
 * callers in order, creating more copies when the list runs out. Init stores the data and then
 * calls Run, which fills the pool straight away or, when AI is on and not in step-by-step mode,
 * requests textures first. In that case the pool is filled later, inside the GenerateTextures
 * callback. Generated textures are kept in textures and applied as sprites to objects created
 * afterwards. lastIndex is the cursor that getObject advances and Reset rewinds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    /// <summary>
    /// Holds every object created here, both the ones handed out and the ones still waiting;
    /// getObject walks it by position.
    /// </summary>
    List<PooledObject> pooledObjects;
    public ObjPoolData data;
    /// <summary>
    /// Starts at -1 so that the first getObject call increments it to 0 and returns the first
    /// entry.
    /// </summary>
    int lastIndex = -1;

    /// <summary>
    /// Starts as an empty array so the Length checks in getObject and getObjectOfType work before
    /// any textures have been generated.
    /// </summary>
    public TextureObject[] textures { get; private set; } = new TextureObject[0];

    public ObjPoolData.ObjectToPool getRandomObject
    {
        // Random.Range with int arguments excludes the upper bound, so any index in the array can
        // be picked; objectsToPool needs at least one entry.
        get => data.objectsToPool[UnityEngine.Random.Range(0, data.objectsToPool.Length)];
    }

    public ObjPoolData.ObjectToPool[] getObjects
    {
        get => data.objectsToPool;
    }

    public void init(ObjPoolData _data)
    {
        this.data = _data;
        // Takes the step-by-step flag from the shared PipelineRequester, so data must be set
        // before Run reads data.useAI.
        Run(PipelineRequester.Instance.stepByStep);
    }

    public void Run(bool stepByStep)
    {
        // Replaces the list without destroying earlier instances, so calling Run again leaves the
        // old objects in the scene.
        pooledObjects = new List<PooledObject>();

        // An empty prompt here makes GenerateTextures fall back to data.prompt; otherwise the
        // shared prompt has the pool name appended, e.g. "forest" plus "Rocks" gives "forest
        // Rocks".
        if (data.useAI && !stepByStep)
            GenerateTextures(!string.IsNullOrEmpty(PipelineRequester.Instance.GetPromptText) ? PipelineRequester.Instance.GetPromptText + " " + data.name : "");
        else
        {
            for (int i = 0; i < data.amountPool; i++)
            {
                ObjPoolData.ObjectToPool objectToPool = data.objectsToPool[UnityEngine.Random.Range(0, data.objectsToPool.Length)];

                GameObject go = UnityEngine.Object.Instantiate(objectToPool.obj);

                // Pool objects start inactive, and getObject returns them without activating them.
                go.SetActive(false);

                var spriteRenderer = go.GetComponent<SpriteRenderer>();

                // Falls back to a child renderer for prefabs whose sprite sits below the root.
                if (!spriteRenderer)
                    spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();

                go.GetComponent<Prop>().pool = this;

                pooledObjects.Add(new PooledObject { obj = go, rend = spriteRenderer, offset = objectToPool.offset });
            }
        }
    }

    public void Reset()
    {
        // Rewinds the cursor so getObject hands out the same objects again from the start, instead
        // of creating new ones.
        lastIndex = -1;
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // Objects are kept and only parked at the origin and deactivated; none are destroyed.
            pooledObjects[i].obj.transform.position = Vector3.zero;
            pooledObjects[i].obj.SetActive(false);
        }
    }

    public void GenerateTextures(string prompt)
    {
        if (string.IsNullOrEmpty(prompt))
            prompt = data.prompt;

        var callback = new PipelineRequester.LoadImageCallback((TextureObject[] textures, string[] b64Strings) =>
        {
            this.textures = textures;
            // One random texture is applied to every object, not a different one for each object.
            int textureIndex = UnityEngine.Random.Range(0, textures.Length);
            // If the chosen texture is null, nothing is saved and no sprite is changed.
            if (textures[textureIndex] == null) return;

            // The pool is still empty when Run took the AI path, so the else branch creates the
            // objects; it is only non-empty if objects were added, e.g. by getObject, before the
            // images arrived.
            if (pooledObjects.Count > 0)
            {
                // The saved size is taken from the first pooled object's current sprite texture,
                // not from the generated texture.
                AIDB.Instance.SaveSprite("1234", b64Strings[textureIndex], 1, pooledObjects[0].rend.sprite.texture.width, pooledObjects[0].rend.sprite.texture.height, pooledObjects[0].obj.GetCleanName(), "1", (spriteId) =>
                {
                    for (int i = 0; i < pooledObjects.Count; i++)
                    {
                        var go = pooledObjects[i].obj;
                        if (!pooledObjects[i].rend)
                            pooledObjects[i].rend = pooledObjects[i].obj.GetComponentInChildren<SpriteRenderer>();


                        Texture2D texture = textures[textureIndex].texture;
                        // The rect covers the whole texture and the pivot is at the centre.
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                        pooledObjects[i].rend.sprite = sprite;

                        ((TilePlacement)WorldBuilder.Instance.CurrentBiome).SetCustomSpriteId(pooledObjects[i].obj.name.Replace("(Clone)", "").Trim(), pooledObjects[i].obj.transform.position.x, pooledObjects[i].obj.transform.position.y, spriteId.id);
                    }
                });
            }
            else
            {
                // Without instances, the size and clean name come from the first template prefab.
                GameObject template = data.objectsToPool[0].obj;
                SpriteRenderer templateRenderer = template.GetComponentInChildren<SpriteRenderer>();

                AIDB.Instance.SaveSprite("1234", b64Strings[textureIndex], 1, templateRenderer.sprite.texture.width, templateRenderer.sprite.texture.height, template.GetCleanName(), "1", (spriteId) =>
                {
                    // Unlike Run, each new object is given the generated sprite before it is added
                    // to the list.
                    for (int i = 0; i < data.amountPool; i++)
                    {
                        ObjPoolData.ObjectToPool objectToPool = data.objectsToPool[UnityEngine.Random.Range(0, data.objectsToPool.Length)];

                        GameObject go = UnityEngine.Object.Instantiate(objectToPool.obj);
                        go.GetComponent<Prop>().pool = this;

                        go.SetActive(false);

                        var spriteRenderer = go.GetComponent<SpriteRenderer>();

                        if (!spriteRenderer)
                            spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();


                        Texture2D texture = textures[textureIndex].texture;
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                        spriteRenderer.sprite = sprite;

                        pooledObjects.Add(new PooledObject { obj = go, rend = spriteRenderer, offset = objectToPool.offset });

                        ((TilePlacement)WorldBuilder.Instance.CurrentBiome).SetCustomSpriteId(pooledObjects[i].obj.name.Replace("(Clone)", "").Trim(), pooledObjects[i].obj.transform.position.x, pooledObjects[i].obj.transform.position.y, spriteId.id);
                    }
                });
            }
        });

        // The tuple holds the parallel arrays for data.type: images, request type, widths, heights
        // and sprite names, in that order.
        var inputImage = PipelineRequester.Instance.pipelineInfoData.getAllInputImages(data.type);

        (int, int)[] values = new (int, int)[inputImage.Item1.Length];

        // Widths and heights are cut to whole numbers, e.g. 64.9 becomes 64.
        for (int i = 0; i < inputImage.Item1.Length; i++)
            values[i] = ((int)inputImage.Item3[i], (int)inputImage.Item4[i]);

        PipelineRequester.Instance.LoadImage(inputImage.Item5, inputImage.Item1, values, prompt, callback, data.type);
    }

    public PooledObject getObject()
    {
        // Advances the cursor first, so after a Reset the first call returns index 0.
        lastIndex++;

        // Reuses objects in list order, whether or not they are still active in the scene.
        if (pooledObjects != null && lastIndex < pooledObjects.Count)
            return pooledObjects[lastIndex];
        else
        {
            ObjPoolData.ObjectToPool objectToPool = data.objectsToPool[UnityEngine.Random.Range(0, data.objectsToPool.Length)];

            GameObject go = UnityEngine.Object.Instantiate(objectToPool.obj);
            go.GetComponent<Prop>().pool = this;

            var spriteRenderer = go.GetComponent<SpriteRenderer>();

            if (!spriteRenderer)
                spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();


            PooledObject newPooledObject;

            // Objects created after textures arrive get a random generated sprite; before that
            // they keep the prefab's sprite.
            if (textures.Length != 0)
            {
                Texture2D texture = textures[UnityEngine.Random.Range(0, textures.Length)].texture;

                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                spriteRenderer.sprite = sprite;
            }

            // New objects are not deactivated, unlike those made in Run.
            newPooledObject = new PooledObject { obj = go, rend = spriteRenderer, offset = objectToPool.offset };

            pooledObjects.Add(newPooledObject);

            lastIndex++;

            return newPooledObject;
        }

    }

    public PooledObject getObjectOfType(string type)
    {

        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // Matches by substring of the instance name, e.g. "Tree" also matches
            // "PineTree(Clone)", and only reuses inactive objects, which it then activates.
            if (pooledObjects[i].obj.name.Contains(type) && !pooledObjects[i].obj.activeSelf)
            {
                pooledObjects[i].obj.SetActive(true);
                return pooledObjects[i];
            }
        }

        ObjPoolData.ObjectToPool targetObject = null;

        for (int i = 0; i < data.objectsToPool.Length; i++)
        {
            // Takes the first template whose name contains type; if none matches, a random
            // template is used instead.
            if (data.objectsToPool[i].obj.name.Contains(type))
            {
                targetObject = data.objectsToPool[i];
                break;
            }
        }


        if (targetObject == null)
            targetObject = data.objectsToPool[UnityEngine.Random.Range(0, data.objectsToPool.Length)];


        GameObject go = UnityEngine.Object.Instantiate(targetObject.obj);
        go.GetComponent<Prop>().pool = this;

        var spriteRenderer = go.GetComponent<SpriteRenderer>();

        if (!spriteRenderer)
            spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();

        if (textures.Length != 0)
        {
            Texture2D texture = textures[UnityEngine.Random.Range(0, textures.Length)].texture;

            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            spriteRenderer.sprite = sprite;
        }

        PooledObject newPooledObject = new PooledObject { obj = go, rend = spriteRenderer, offset = targetObject.offset };

        pooledObjects.Add(newPooledObject);

        return newPooledObject;
    }

    public List<SpriteRenderer> getObjectsOfName(string spriteName)
    {
        List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();

        // Entries without a renderer are skipped; names are matched by substring.
        for (int i = 0; i < pooledObjects.Count; i++)
            if (pooledObjects[i].rend && pooledObjects[i].obj.name.Contains(spriteName))
                spriteRenderers.Add(pooledObjects[i].rend);

        return spriteRenderers;
    }

    public Texture2D getTextureOfName(string spriteName)
    {
        for (int i = 0; i < textures.Length; i++)
        {
            // Unlike the name lookups above, this needs an exact match; it returns null when no
            // texture has that name or none have been generated.
            if (textures[i].spriteName == spriteName)
                return textures[i].texture;
        }
        return null;
    }

    public void DeleteObject(GameObject go)
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // Only the first entry that holds go is removed.
            if (pooledObjects[i].obj == go)
            {
                pooledObjects.RemoveAt(i);
                break;
            }
        }

        // The object is destroyed even when it was not in this pool.
        UnityEngine.Object.Destroy(go);
    }

    public class PooledObject
    {
        public GameObject obj;

        public SpriteRenderer rend;

        /// <summary>
        /// Copied from the template's offset when the entry is created.
        /// </summary>
        public Vector2 offset;
    }
}
