/*
 * Static helpers for flattening and printing integer grids, coordinate lookups, random lowercase
 * strings, gzip string compression and draw order from vertical position.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public static class Utils
{
    /// <summary>
    /// Flattens row by row: {{1,2,3},{4,5,6}} becomes [1,2,3,4,5,6].
    /// </summary>
    public static int[] To1DArray(int[,] input)
    {
        int size = input.Length;
        int[] result = new int[size];

        int writeIndex = 0;
        for (int i = 0; i <= input.GetUpperBound(0); i++)
        {
            for (int j = 0; j <= input.GetUpperBound(1); j++)
            {
                result[writeIndex] = input[i, j];
                writeIndex++;
            }
        }
        return result;
    }

    /// <summary>
    /// Each value is followed by a space and each row by a newline, so [[1,2],[3]] gives "1 2 \n3
    /// \n"; an empty grid gives "".
    /// </summary>
    public static string GridToStr(int[][] grid)
    {
        string val = "";
        for (int i = 0; i < grid.Length; i++)
        {
            for (int j = 0; j < grid[i].Length; j++)
            {
                val = val + grid[i][j] + " ";
            }
            val += "\n";
        }
        return val;
    }

    public static string GridToStr(List<List<int>> grid)
    {
        string val = "";
        for (int i = 0; i < grid.Count; i++)
        {
            for (int j = 0; j < grid[i].Count; j++)
            {
                val = val + grid[i][j] + " ";
            }
            val += "\n";
        }
        return val;
    }

    /// <summary>
    /// Linear search that compares x and y only and ignores z.
    /// </summary>
    public static bool ObjectExistsIn(List<Vector3Int> arr, int x, int y)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            if (arr[i].x == x && arr[i].y == y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares the location components with exact float equality.
    /// </summary>
    public static bool ObjectExistsIn(List<PropData> arr, float x, float y)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            if (arr[i].loc.Item1 == x && arr[i].loc.Item2 == y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches every inner list in turn and returns on the first x and y match.
    /// </summary>
    public static bool ObjectExistsIn(List<List<Vector3Int>> arr, int x, int y)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            for (int j = 0; j < arr[i].Count; j++)
            {
                if (arr[i][j].x == x && arr[i][j].y == y)
                {
                    return true;
                }
            }
        }
        return false;

    }
    // function to generate a random string of a given length
    public static string CreateRandomString(int stringLength = 10)
    {
        // to make sure the string lenght is correct with minus 1 as 0-base indexes are not  0 - 9
        int maximum = stringLength - 1;        
        string ret = "";        
        // create our alphabet upfront so we can reuse it for our character generation
        string[] letters = new string[]{        
            "a","b","c","d","e","f","g","h","i","j","k","l","m","n","o","p","q","r","s","t","u","v","w","x","y","z" };        
        // Runs stringLength times, so a length of 0 or less returns an empty string.
        for (int i = 0; i <= maximum; i++)
        {
            // here we simply fetch a random letter from the alphabet
            ret += letters[Random.Range(0, letters.Length)];
        }
        // return the string back to the caller
        return ret;
    }

    /// <summary>
    /// Copies in 4096-byte chunks until Read returns 0; neither stream is rewound or closed.
    /// </summary>
    public static void CopyTo(Stream src, Stream dest)
    {
        byte[] bytes = new byte[4096];

        int cnt;

        while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
        {
            dest.Write(bytes, 0, cnt);
        }
    }

    public static byte[] Zip(string str)
    {
        var bytes = Encoding.UTF8.GetBytes(str);

        using (var msi = new MemoryStream(bytes))
        using (var mso = new MemoryStream())
        {
            // The gzip stream must be disposed before ToArray so its final block is flushed into
            // mso; reading earlier yields truncated data.
            using (var gs = new GZipStream(mso, CompressionMode.Compress))
            {
                CopyTo(msi, gs);
            }

            return mso.ToArray();
        }
    }

    /// <summary>
    /// Inverse of Zip; the input must be gzip data holding UTF-8 text.
    /// </summary>
    public static string Unzip(byte[] bytes)
    {
        using (var msi = new MemoryStream(bytes))
        using (var mso = new MemoryStream())
        {
            using (var gs = new GZipStream(msi, CompressionMode.Decompress))
            {
                CopyTo(gs, mso);
            }

            return Encoding.UTF8.GetString(mso.ToArray());
        }
    }


    /// <summary>
    /// Objects lower on the map get higher values, with a minimum of 3. If TILE_SIZE were 1,
    /// mapMaxY 10 and objY 4.5 would give 10 - 4 + 1 = 7, while objY 9 would give 2 and be raised
    /// to 3.
    /// </summary>
    public static int GetObjectOrderDynamically(int mapMaxY, float objY) {
        int loc = mapMaxY - Mathf.FloorToInt(objY / ConstantVars.TILE_SIZE) + 1;
        if (loc < 3) return 3;
        return loc;
    }
}
