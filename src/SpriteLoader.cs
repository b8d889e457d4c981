/*
 * Loads sprites by Addressables key into a static cache shared by every caller. Later requests
 * reuse the cached sprite, and AddSprite can place one directly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

public static class SpriteLoader
{
    private static readonly Dictionary<string, Sprite> Sprites = new();

    public static async Task<Sprite> LoadSprite(string spriteName)
    {
        // Null or blank keys return null without calling Addressables.
        if (string.IsNullOrWhiteSpace(spriteName))
            return null;

        if (Sprites.ContainsKey(spriteName))
            return Sprites[spriteName];

        Sprite sprite = await Addressables.LoadAssetAsync<Sprite>(spriteName).Task;
        
        // A null result is not cached, so a later call loads again.
        if (sprite != null)
        {
            Sprites[spriteName] = sprite;
            
            return sprite;
        }

        return null;
    }

    public static void AddSprite(string name, Sprite sprite)
    {
        Sprites[name] = sprite;
    }
}
