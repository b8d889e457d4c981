/*
 * Builds a square grid of integer ids from Unity's Perlin noise in the constructor, so a new map
 * needs a new object. Each cell's noise value between 0 and 1 is scaled to an id from 0 to
 * tileset_size - 1, and getGrid returns the grid itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Perlin 
{
    private int size;
    private int tileset_size;
    private float magnification;
    private List<List<int>> noise_grid = new List<List<int>>();
    private int x_offset = 0;
    private int y_offset = 0;

    public Perlin(int size, int tileset_size, float magnification = 7, int startX = 0, int startY = 0)
    {
        this.x_offset = startX;
        this.y_offset = startY; 
        this.size = size;
        this.tileset_size = tileset_size;
        this.magnification = magnification;
        GenerateMap();
    }

    private void GenerateMap()
    {
        for(int y = 0; y < size; y++)
        {
            noise_grid.Add(new List<int>());
            for(int x = 0; x < size; x++)
            {
                int value = GetIdUsingPerlin(y, x);
                noise_grid[y].Add(value);
            }
        }
    }

    private int GetIdUsingPerlin(int x, int y)
    {
        // Dividing the cell coordinates by magnification spreads them across the noise, so larger
        // values give broader patches.
        float rawPerlin = Mathf.PerlinNoise((x + x_offset)/magnification,(y + y_offset)/magnification);
        float   clampPerlin = Mathf.Clamp01(rawPerlin);
        float scaledPerlin = clampPerlin * tileset_size;

        // A noise value of exactly 1 would give tileset_size, so it is held at the top id; with 12
        // tiles, 0.5 gives 6 and 1.0 gives 11.
        if(scaledPerlin == tileset_size) scaledPerlin = tileset_size - 1;

        return Mathf.FloorToInt(scaledPerlin);
    }

    public List<List<int>> getGrid()
    {
        return this.noise_grid;
    }

    public override string ToString()
    {
        string final = "";
        for(int y = 0; y < size; y++)
        {
            for(int x = 0; x < size; x++)
                final += this.noise_grid[y][x].ToString() + " ";
            final += "\n";
        }
        return final;
    }
}
