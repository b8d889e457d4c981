/*
 * Polls twice a second in edit mode and tints the sprite under the mouse: blue while the mouse
 * editor is enabled, red otherwise. It sets it back to white when the pointer leaves it or edit
 * mode ends. lastRend holds the one tinted renderer so it can be reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Raycaster : MonoBehaviour
{
    public static Raycaster Instance;

    public SpriteRenderer lastRend { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
            // With no graphics device there is no screen or mouse to query.
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null) 
                return;    

            // The poll starts when no PipelineRequester exists, or when one exists with stepByStep
            // set.
            if ((PipelineRequester.Instance && PipelineRequester.Instance.stepByStep) || !PipelineRequester.Instance)
                StartCoroutine(updater());
    }

    private IEnumerator updater()
    {
        while (true)
        {
            if (ModeSwitcher.Instance.isEditMode)
            {
                // Highlighting applies with the editor off, or with the eraser on a non-tile
                // layer; in other edit-mode cases the last tint is left as it is.
                if ((MouseEditor.Instance.editorEnabled && MouseEditor.Instance.currentLayer != LayerEditing.Tile 
                    && MouseEditor.Instance.currentEditingTool == EditingTool.EraserTool) || !MouseEditor.Instance.editorEnabled)
                {
                    // A zero direction makes this a point test at the cursor; with the editor on,
                    // only layer1 colliders count.
                    RaycastHit2D hit = MouseEditor.Instance.editorEnabled ? Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f,
                    MouseEditor.Instance.layer1) : Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                    
                    bool isOverUI = EventSystem.current.IsPointerOverGameObject();
                    
                    if (hit.collider != null && !isOverUI)
                    {
                        GameObject go = hit.collider.gameObject;
                        // A collider named "Trigger" stands for its parent object.
                        if (hit.collider.name == "Trigger")
                            go = hit.collider.gameObject.transform.parent.gameObject;

                        if (go)
                        {
                            SpriteRenderer rend = go.GetComponent<SpriteRenderer>();
                            // If the hit has no SpriteRenderer, the old one turns white but stays
                            // in lastRend.
                            if (lastRend && lastRend != rend) lastRend.color = Color.white;
    
                            if (rend) 
                            {
                                lastRend = rend;
                                lastRend.color = MouseEditor.Instance.editorEnabled ? Color.blue : Color.red;
                            }
                        }
                    }
                    else
                    {
                        if (lastRend) lastRend.color = Color.white;
                        lastRend = null;
                    }
                }
            }
            else
            {
                if (lastRend) lastRend.color = Color.white;
                lastRend = null;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
