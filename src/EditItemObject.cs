/*
 * Holds one entry of the editor's item palette. Init stores its tile or prop data, shows its
 * sprite and wires its button. A click then tints the image and hands the entry to
 * EditingUI.OnSelectEditItem, which calls OnDeselect on other entries of the same kind to restore
 * their colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditItemObject : MonoBehaviour
{
    [SerializeField]
    Button selectButton;

    [SerializeField]
    Image image;

    [SerializeField]
    Color selectedColour;

    EditingUI eui;
    Color defaultColour;

    public string itemName { get; private set; }
    public bool isProp { get; private set; }
    public int poolIndex { get; private set; }
    public int objectIndex { get; private set; }
    public Sprite sprite { get; private set; }
    public string spriteId { get; private set; }

    public string category { get; private set; }

    public void Init(EditingUI eui, string itemName, bool isProp, int poolIndex, int objectIndex, Sprite sprite, string spriteId, string category)
    {
        this.eui = eui;
        this.itemName = itemName;
        this.isProp = isProp;
        this.poolIndex = poolIndex;
        this.objectIndex = objectIndex;
        this.sprite = sprite;
        this.spriteId = spriteId;
        this.category = category;
        this.image.sprite = sprite;
        // Captured after the sprite is set and before any click, so OnDeselect returns to the
        // prefab's own tint.
        this.defaultColour = this.image.color;
        this.selectButton.onClick.AddListener(OnSelect);
    }

    private void OnSelect()
    {
        this.image.color = this.selectedColour;
        this.eui.OnSelectEditItem(this);
    }

    public void OnDeselect()
    {
        this.image.color = this.defaultColour;
    }
}
