using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes/no confirmation panel. Open stores the renderer and name and shows the panel. Yes forwards
/// them to PipelineRequester.DoTargetUpdate, then clears the label and hides the panel. No only
/// clears and hides.
/// </summary>
public class TargetUpdaterUI: MonoBehaviour
{
    [SerializeField] GameObject mainPanel;
    [SerializeField] Button yesButton;
    [SerializeField] Button noButton;
    [SerializeField] Text targetText;
    public static TargetUpdaterUI Instance;

    SpriteRenderer lastRend;
    string targetName;
    bool multiTarget;

    void Awake()
    {
        // Each Awake overwrites Instance, so the most recently woken panel is the one that callers
        // reach.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start hides the panel, so an Open call made before Start would have its panel hidden
        // again.
        mainPanel.SetActive(false);

        yesButton.onClick.AddListener(() =>
        {
            PipelineRequester.Instance.DoTargetUpdate(lastRend, targetName);
            targetText.text = "";
            mainPanel.SetActive(false);
        });

        noButton.onClick.AddListener(() =>
        {
            targetText.text = "";
            mainPanel.SetActive(false);
        });
    }

    public void Open(SpriteRenderer lastRend, string targetName, bool multiTarget)
    {
        this.lastRend = lastRend;
        this.targetName = targetName;
        this.multiTarget = multiTarget;
        mainPanel.SetActive(true);
        targetText.text = targetName;
    }



}
