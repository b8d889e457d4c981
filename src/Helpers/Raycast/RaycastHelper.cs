/*
 * Casts a 2D ray at the mouse cursor against the objects on its layer mask. A mouse-button press
 * over an object raises OnObjectHitEvent with it. Over UI nothing is hit, unless raycasting
 * through UI has been allowed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Helpers.Raycast
{
    public class RaycastHelper : MonoBehaviour
    {
        #region EVENTS

        public event Action<GameObject> OnObjectHitEvent;

        #endregion

        #region INSPECTOR

        [SerializeField] private LayerMask layerMask;

        #endregion

        #region FIELDS

        private bool _canRaycastThroughUI = false;

        #endregion

        #region METHODS

        private void Update()
        {
            if (!Input.GetMouseButtonDown(0))
                return;

            GameObject hitObject = GetObjectBelowCursor();
            if (hitObject != null)
                OnObjectHitEvent?.Invoke(hitObject);
        }

        public void SetCanRaycastThroughUI(bool canRaycastThroughUI)
        {
            _canRaycastThroughUI = canRaycastThroughUI;
        }

        public bool CanRaycast()
        {
            return _canRaycastThroughUI || !EventSystem.current.IsPointerOverGameObject();
        }

        public GameObject GetObjectBelowCursor()
        {
            if (!CanRaycast())
                return null;

            Vector2 cursorPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(cursorPosition, Vector2.zero, float.PositiveInfinity, layerMask);
            return hit ? hit.collider.gameObject : null;
        }

        #endregion
    }
}
