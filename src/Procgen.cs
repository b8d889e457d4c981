/*
 * Base for map generators: Size sets the side length in cells, 50 unless changed, and subclasses
 * supply setup, JSON export and JSON import.
 */
using UnityEngine;

[System.Serializable]
public abstract class Procgen
{
    public int Size = 50; //size of the map
    [SerializeField] private int maxTreeCount = 0;
    [SerializeField] private int maxBrushCount = 0;

    public abstract void Init(int startX, int startY);
    public abstract string Export();
    public abstract void Import(string json);

}
