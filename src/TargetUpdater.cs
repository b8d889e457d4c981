using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TargetUpdater : MonoBehaviour {

    SpriteRenderer lastRend => Raycaster.Instance.lastRend;
    bool isMultiTarget => PipelineRequester.Instance.GetIsMultiTarget;
    
    // In edit mode with the editor off, a click on the hovered prop asks whether to re-texture it.
    void Update() {
        if (Input.GetMouseButtonDown(0) && lastRend && ModeSwitcher.Instance.isEditMode && !MouseEditor.Instance.editorEnabled && !EventSystem.current.IsPointerOverGameObject())
            TargetUpdaterUI.Instance.Open(lastRend, lastRend.gameObject.GetCleanName(), isMultiTarget);
    }
}
