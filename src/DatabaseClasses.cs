/*
 * Plain data shapes used across the program: inspector-visible records, JSON reply and request
 * bodies for the avatar, sprite and collider services, and map data. None of them contains logic
 * beyond assigning constructor arguments. Field names matter, because the JSON readers map keys
 * onto them by name.
 */
using System.Collections.Generic;
using UnityEngine;

#region Datasets
[System.Serializable]
public class AIActions {
    public string PoolName;
    public string ObjectName;
    public Sprite PrevSprite;

    public AIActions(string PoolName, string ObjectName, Sprite PrevSprite) {
        this.PoolName = PoolName;
        this.ObjectName = ObjectName;
        this.PrevSprite = PrevSprite;
    }
}

[System.Serializable]
public class AIData {
    public float X;
    public float Y;

    public AIData(float X, float Y) {
        this.X = X;
        this.Y = Y;
    }
}

/// <summary>
/// Properties can be set only through the constructor. The lists are stored by reference, so later
/// changes the caller makes to them show here.
/// </summary>
public class EditTextureAction {
    public List<string> ObjName { get; private set; }
    public List<float> X { get; private set; }
    public List<float> Y { get; private set; }
    public string SpriteId { get; private set; }
    public Sprite Sprite { get; private set; }

    public EditTextureAction(List<string> objName, List<float> x, List<float> y, string spriteId, Sprite sprite) {
        ObjName = objName;
        X = x;
        Y = y;
        this.SpriteId = spriteId;
        Sprite = sprite;
    }
}

[System.Serializable]
public class InputImageObj {
    public string Name;
    public Sprite InputImage;
    public string URL;
    public string Type;
}

/// <summary>
/// GetAvatarData builds this from JSON and strips any base64 data-URL prefix from Data before
/// passing it on.
/// </summary>
[System.Serializable]
public class AvatarData {
    public string Id;        
    public string Data;       

    public AvatarData(string id, string data) {
        Id = id;
        Data = data;
    }
}

[System.Serializable]
public class AvatarId {
    public string Id;
}

/// <summary>
/// isInCollection is an int and isProp is a string, so readers must compare them as those types.
/// </summary>
[System.Serializable]
public class SpriteData {
    public string id;        
    public string data;
    public string mapId;
    public int isInCollection;
    public int width;
    public int height;
    public string name;
    public string isProp;
}

[System.Serializable]
public class SemanticObject {
    public string name;
    public string prompt;
    public string image_data;
}

[System.Serializable]
public class SpriteId {
    public string id;
}

[System.Serializable]
public class SpriteName {
    public string name;
}

/// <summary>
/// ColliderDB caches these and looks them up by id. The offsets and the size are plain floats, with
/// no unit checked here.
/// </summary>
[System.Serializable]
public class ColliderData {
    public string id;
    public float offsetX;
    public float offsetY;
    public float width;
    public float height;
}

#region Map
[System.Serializable]
public class MapData {
    public string ownerId;
    public bool isPublic;
    public string data;
}
#endregion
#endregion
