/*
 * Switches the world edit panels. World setting, object collection and generator are mutually
 * exclusive: opening one makes its tab non-interactable, hides the other two and re-enables their
 * tabs. The create panel opens and closes on its own without affecting the rest. The play tab
 * hands off to ModeSwitcher. Start opens world setting and closes create.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldEditTabs : MonoBehaviour
{
    [SerializeField] private Button worldSettingTab;
    [SerializeField] private Button playTab;
    [SerializeField] private Button createTab;
    [SerializeField] private Button generatorTab;
    [SerializeField] private Button objectCollectionTab;
    [SerializeField] private GameObject worldSettingPanel;
    [SerializeField] private Button worldSettingCloseButton;
    [SerializeField] private GameObject objectCollectionPanel;
    [SerializeField] private Button objectCollectionCloseButton;
    [SerializeField] private GameObject createPanel;
    [SerializeField] private Button createCloseButton;
    [SerializeField] private GameObject generatorPanel;
    [SerializeField] private Button generatorCloseButton;

    void Start()
    {
        // Both initial calls run before the listeners are added, so the UI starts in a known
        // state.
        ActiveWorldSetting();
        CloseCreate();
        worldSettingTab.onClick.AddListener(ActiveWorldSetting);
        // ModeSwitcher.Instance must already be set when Start runs, because the delegate is bound
        // to that instance here.
        playTab.onClick.AddListener(ModeSwitcher.Instance.SetPlayMode);
        createTab.onClick.AddListener(ActiveCreate);
        generatorTab.onClick.AddListener(ActiveGenerator);
        objectCollectionTab.onClick.AddListener(ActiveObjectCollection);

        worldSettingCloseButton.onClick.AddListener(CloseWorldSetting);
        createCloseButton.onClick.AddListener(CloseCreate);
        objectCollectionCloseButton.onClick.AddListener(CloseObjectCollection);
        generatorCloseButton.onClick.AddListener(CloseGenerator);
    }

    private void ActiveWorldSetting()
    {
        // A non-interactable tab marks the panel currently shown and prevents clicking it again.
        worldSettingTab.interactable = false;
        worldSettingPanel.SetActive(true);
        objectCollectionTab.interactable = true;
        objectCollectionPanel.SetActive(false);
        generatorTab.interactable = true;
        generatorPanel.SetActive(false);
    }

    /// <summary>
    /// Only shows the create panel; the other tabs and panels keep their state.
    /// </summary>
    private void ActiveCreate()
    {
        createPanel.SetActive(true);
    }

    private void ActiveObjectCollection()
    {
        objectCollectionTab.interactable = false;
        objectCollectionPanel.SetActive(true);
        worldSettingTab.interactable = true;
        worldSettingPanel.SetActive(false);
        generatorTab.interactable = true;
        generatorPanel.SetActive(false);
    }

    private void ActiveGenerator()
    {
        generatorTab.interactable = false;
        generatorPanel.SetActive(true);
        objectCollectionTab.interactable = true;
        objectCollectionPanel.SetActive(false);
        worldSettingTab.interactable = true;
        worldSettingPanel.SetActive(false);
    }

    /// <summary>
    /// Each close button re-enables only its own tab, so all three exclusive panels can end up
    /// hidden together.
    /// </summary>
    private void CloseWorldSetting()
    {
        worldSettingTab.interactable = true;
        worldSettingPanel.SetActive(false);
    }

    private void CloseCreate()
    {
        createPanel.SetActive(false);
    }

    private void CloseObjectCollection()
    {
        objectCollectionTab.interactable = true;
        objectCollectionPanel.SetActive(false);
    }

    private void CloseGenerator()
    {
        generatorTab.interactable = true;
        generatorPanel.SetActive(false);
    }
}
