/*
 * Binds a set of UI sliders to the generation settings held in tilePlacement.getForest.data, so
 * each slider both shows and edits one setting. Init must be called with a TilePlacement before
 * anything else: it stores the reference, copies the current setting values into the sliders, and
 * then attaches listeners that write each slider's value back into the data and echo it into a
 * paired Text label. Update toggles mainObj each time G is pressed. TileObj is a separate
 * serializable pair of an integer id and a tile asset.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class ProcgenEditor : MonoBehaviour
{

    /// <summary>
    /// Update flips this object's active state on each press of G.
    /// </summary>
    [SerializeField] GameObject mainObj;

    /// <summary>
    /// Each Slider is paired with the Text declared after it, and each pair serves one field of the
    /// forest data. The Text only echoes the slider value and is never read back.
    /// </summary>
    [SerializeField] Slider lakesProbabilitySlider;
    [SerializeField] Text lakesProbabilityText;
    [SerializeField] Slider minPondSizeSlider;
    [SerializeField] Text minPondSizeText;
    [SerializeField] Slider tallGrassTilesAroundLakesSlider;
    [SerializeField] Text tallGrassTilesAroundLakesText;
    [SerializeField] Slider generalPropSlider;
    [SerializeField] Text generalPropText;
    [SerializeField] Slider minTreeDistanceSlider;
    [SerializeField] Text minTreeDistanceText;
    [SerializeField] Slider bushesSlider;
    [SerializeField] Text bushesText;
    [SerializeField] Slider propsAroundTreesSlider;
    [SerializeField] Text propsAroundTreesText;
    [SerializeField] Slider rocksInsideLakesSliders;
    [SerializeField] Text rocksInsideLakesText;
    [SerializeField] Slider liliesInsideLakesSlider;
    [SerializeField] Text liliesInsideLakesText;
    [SerializeField] Slider rocksInsideDirtSlider;
    [SerializeField] Text rocksInsideDirtText;
    [SerializeField] Slider flowersAndGrassSlider;
    [SerializeField] Text flowersAndgrassText;
    [SerializeField] Slider flowersSlider;
    [SerializeField] Text flowersText;
    [SerializeField] Slider treeClumbsProbabilitySlider;
    [SerializeField] Text treeClumbsProbabilityText;

    /// <summary>
    /// This is null until Init runs. Setup and every listener go through it, so Init must come
    /// before any of them.
    /// </summary>
    TilePlacement tilePlacement;

    private void Start()
    {
    }

    public void Init(TilePlacement _tilePlacement)
    {
        tilePlacement = _tilePlacement;
        // Setup runs before any listener is attached, so its assignments do not write back into
        // the data or refresh the Text labels. The labels change only once a slider is moved.
        Setup();

        // The listeners read slider.value rather than the argument a, and both hold the same
        // number here. Calling Init a second time adds a second copy of every listener, so each
        // change would then be applied twice.
        lakesProbabilitySlider.onValueChanged.AddListener(a =>
        {
            lakesProbabilityText.text = lakesProbabilitySlider.value.ToString();
            tilePlacement.getForest.data.lakesProbability = lakesProbabilitySlider.value;
        });


        minPondSizeSlider.onValueChanged.AddListener(a =>
        {
            minPondSizeText.text = minPondSizeSlider.value.ToString();
            // The cast truncates toward zero, so a slider value of 3.7 is stored as 3. The label
            // still shows the unrounded 3.7 unless the slider is set to whole numbers.
            tilePlacement.getForest.data.minPondSize = (int)minPondSizeSlider.value;
        });

        tallGrassTilesAroundLakesSlider.onValueChanged.AddListener(a =>
        {
            tallGrassTilesAroundLakesText.text = tallGrassTilesAroundLakesSlider.value.ToString();
            tilePlacement.getForest.data.tallGrassTilesAroundLake_Probability = tallGrassTilesAroundLakesSlider.value;
        });

        generalPropSlider.onValueChanged.AddListener(a =>
        {
            generalPropText.text = generalPropSlider.value.ToString();
            tilePlacement.getForest.data.generalProp_Probability = generalPropSlider.value;
        });

        minTreeDistanceSlider.onValueChanged.AddListener(a =>
        {
            minTreeDistanceText.text = minTreeDistanceSlider.value.ToString();
            // As with minPondSize, this field takes the truncated integer while the label shows
            // the raw float.
            tilePlacement.getForest.data.minTreeDistance = (int)minTreeDistanceSlider.value;
        });

        bushesSlider.onValueChanged.AddListener(a =>
        {
            bushesText.text = bushesSlider.value.ToString();
            tilePlacement.getForest.data.bushes_Probability = bushesSlider.value;
        });

        propsAroundTreesSlider.onValueChanged.AddListener(a =>
        {
            propsAroundTreesText.text = propsAroundTreesSlider.value.ToString();
            tilePlacement.getForest.data.propsAroundTrees_Probability = propsAroundTreesSlider.value;
        });

        rocksInsideLakesSliders.onValueChanged.AddListener(a =>
        {
            rocksInsideLakesText.text = rocksInsideLakesSliders.value.ToString();
            tilePlacement.getForest.data.rocksInsideLakes_Probability = rocksInsideLakesSliders.value;
        });

        liliesInsideLakesSlider.onValueChanged.AddListener(a =>
        {
            liliesInsideLakesText.text = liliesInsideLakesSlider.value.ToString();
            tilePlacement.getForest.data.liliesInsideLakes_Probability = liliesInsideLakesSlider.value;
        });

        rocksInsideDirtSlider.onValueChanged.AddListener(a =>
        {
            rocksInsideDirtText.text = rocksInsideDirtSlider.value.ToString();
            tilePlacement.getForest.data.rocksInsideDirt_Probability = rocksInsideDirtSlider.value;
        });

        flowersAndGrassSlider.onValueChanged.AddListener(a =>
        {
            flowersAndgrassText.text = flowersAndGrassSlider.value.ToString();
            tilePlacement.getForest.data.flowers_grass_Probability = flowersAndGrassSlider.value;
        });

        flowersSlider.onValueChanged.AddListener(a =>
        {
            flowersText.text = flowersSlider.value.ToString();
            tilePlacement.getForest.data.flowers_Probability = flowersSlider.value;
        });

        treeClumbsProbabilitySlider.onValueChanged.AddListener(a =>
        {
            treeClumbsProbabilityText.text = treeClumbsProbabilitySlider.value.ToString();
            tilePlacement.getForest.data.treeClumbsProbability = treeClumbsProbabilitySlider.value;
        });
    }

    void Setup()
    {
        // The Slider.value setter clamps to the slider's min and max. For example, a stored 1.5 on
        // a 0 to 1 slider displays as 1, while the data keeps 1.5 until the slider is moved.
        lakesProbabilitySlider.value = tilePlacement.getForest.data.lakesProbability;
        // The int settings widen to float implicitly here, which is the reverse of the casts in
        // the listeners.
        minPondSizeSlider.value = tilePlacement.getForest.data.minPondSize;
        tallGrassTilesAroundLakesSlider.value = tilePlacement.getForest.data.tallGrassTilesAroundLake_Probability;
        generalPropSlider.value = tilePlacement.getForest.data.generalProp_Probability;
        minTreeDistanceSlider.value = tilePlacement.getForest.data.minTreeDistance;
        bushesSlider.value = tilePlacement.getForest.data.bushes_Probability;
        propsAroundTreesSlider.value = tilePlacement.getForest.data.propsAroundTrees_Probability;
        rocksInsideLakesSliders.value = tilePlacement.getForest.data.rocksInsideLakes_Probability;
        liliesInsideLakesSlider.value = tilePlacement.getForest.data.liliesInsideLakes_Probability;
        rocksInsideDirtSlider.value = tilePlacement.getForest.data.rocksInsideDirt_Probability;
        flowersAndGrassSlider.value = tilePlacement.getForest.data.flowers_grass_Probability;
        flowersSlider.value = tilePlacement.getForest.data.flowers_Probability;
        treeClumbsProbabilitySlider.value = tilePlacement.getForest.data.treeClumbsProbability;
    }


    private void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding G toggles just once.
        if (Input.GetKeyDown(KeyCode.G)) mainObj.SetActive(!mainObj.activeSelf);
    }
}

/// <summary>
/// The attribute lets Unity serialize TileObj instances held in serialized fields and show them in
/// the Inspector.
/// </summary>
[System.Serializable]
public class TileObj
{
    public int id;
    public TileBase tile;
}
