/*
 * Serializable description of one object pool: name, type and prompt, the prefabs with their
 * placement offsets, an AI flag, and a pool size of 2000 by default.
 */
using UnityEngine;


[System.Serializable]
public class ObjPoolData
{
    [SerializeField] public string name;
    [SerializeField] public string type;
    [SerializeField] public string prompt;
    [SerializeField] public ObjectToPool[] objectsToPool;
    [SerializeField] public bool useAI = true;
    [SerializeField] public int amountPool = 2000;

    [System.Serializable]
    public class ObjectToPool
    {
        public GameObject obj;
        public Vector2 offset;
    }
}
