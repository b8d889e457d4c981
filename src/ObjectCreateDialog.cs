/*
 * Picks the type of object to create from four toggles and keeps the choice in CurrentObjectType,
 * which starts at Tile. The select button just hides the dialog, leaving the choice readable
 * through Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectCreateDialog : MonoBehaviour
{
    [SerializeField] private Toggle tileToggle;
    [SerializeField] private Toggle propToggle;
    [SerializeField] private Toggle mobToggle;
    [SerializeField] private Toggle npcToggle;
    [SerializeField] private Button selectButton;

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one returned.
    /// </summary>
    public static ObjectCreateDialog Instance;

    public ObjectType CurrentObjectType = ObjectType.Tile;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        selectButton.onClick.AddListener(() => 
        {
            gameObject.SetActive(false);
        });

        tileToggle.onValueChanged.AddListener((value) =>
        {
            // Only a toggle turning on writes the type. Turning off is ignored, so the latest
            // toggle switched on wins.
            if (value)
                SwitchToggle(ObjectType.Tile);
        });
        propToggle.onValueChanged.AddListener((value) =>
        {
            if (value)
                SwitchToggle(ObjectType.Prop);
        });
        mobToggle.onValueChanged.AddListener((value) =>
        {
            if (value)
                SwitchToggle(ObjectType.Mob);
        });
        npcToggle.onValueChanged.AddListener((value) =>
        {
            if (value)
                SwitchToggle(ObjectType.Npc);
        });
    }

    void SwitchToggle(ObjectType type)
    {
        CurrentObjectType = type;
    }
}
