using UnityEngine;
using UnityEngine.UI;

public class TargetUpdater : MonoBehaviour {

    SpriteRenderer lastRend => Raycaster.Instance.lastRend;
    bool isMultiTarget => PipelineRequester.Instance.GetIsMultiTarget;
    
    
}
