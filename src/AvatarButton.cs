/*
 * Holds one avatar entry's id, visibility and data, plus its two button sprites. Select hands the
 * choice to the SpriteGenerator found on this button's parent or one of the parent's ancestors.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarButton : MonoBehaviour {
    public string id;
    public bool isPublic;
    public string data;
    public Sprite selectedSprite;
    public Sprite unSelectedSprite;
    public bool selected = false;
    Image image;

    private void Awake() {
        image = GetComponent<Image>();
    }

    public void Select() {
        SpriteGenerator manager = transform.parent.GetComponentInParent<SpriteGenerator>();
        manager.SelectSprite();
    }
}
