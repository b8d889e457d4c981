/*
 * Forest settings plus the noise grid built from them. SetDefault or Import fill data; Init then
 * rolls a new magnification between magnificationMin and magnificationMax and builds a Perlin grid
 * Size cells on a side from the given offsets. noiseIdIsTree checks a cell value against the
 * listed tree ids.
 */
using UnityEngine;

[System.Serializable]
public class Forest : Procgen
{
    [SerializeField] private int tileset_size;
    [SerializeField] private float magnificationMin = 16;
    [SerializeField] private float magnificationMax = 21;
    [SerializeField] private int[] trees_noise_ids = new int[]{1, 5, 7, 9, 11};

    public Perlin noiseMap { get; private set; }
    public ForestData data;

    public void SetDefault()
    {
        data = ForestData.Default;
        data.magnification = Random.Range(magnificationMin, magnificationMax);
    }

    public override void Init(int startX, int startY)
    {
        // Runs even after Import, so the imported magnification is replaced before the grid is
        // built.
        data.magnification = Random.Range(magnificationMin, magnificationMax);
        noiseMap = new Perlin(Size, tileset_size, data.magnification, startX, startY);
    }

    public bool noiseIdIsTree(int id)
    {
        for(int i = 0; i < trees_noise_ids.Length; i++)
        {
            if(trees_noise_ids[i] == id) return true;
        }

        return false;
    }

    public override string Export()
    {
        return JsonUtility.ToJson(data);
    }

    public override void Import(string json)
    {
        ForestData jsonData = JsonUtility.FromJson<ForestData>(json);
        data = jsonData;
    }
}
