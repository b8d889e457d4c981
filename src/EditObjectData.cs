/*
 * Plain holder for one editable object's sprite, pool and object indexes, name and category.
 */
using UnityEngine;

public class EditObjectData 
{
    public Sprite sprite;
    public int poolIndex;
    public int objectIndex;
    public string name;
    public string category;
}
