/*
 * Pairs a texture with the sprite name that is used to look it up.
 */
using UnityEngine;

public class TextureObject
{
    public string spriteName;

    public Texture2D texture;
}
