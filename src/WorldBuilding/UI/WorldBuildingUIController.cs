/*
 * Passes the world grid view, together with this object's raycast and UI-drag helpers set in the
 * Inspector, into the building tools controller during initialization.
 */
using Helpers.Raycast;
using UnityEngine;

namespace WorldBuilding.UI
{
    public class WorldBuildingUIController : MonoBehaviour
    {
        [SerializeField] private WorldBuildingUIToolsController worldBuildingUIToolsController;
        [SerializeField] private RaycastHelper raycastHelper;
        [SerializeField] private UIDragHelper uiDragHelper;

        public void Initialize(WorldGridView worldGridView)
        {
            worldBuildingUIToolsController.Initialize(raycastHelper, uiDragHelper, worldGridView);
        }
    }
}
