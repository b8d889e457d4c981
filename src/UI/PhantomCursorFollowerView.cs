/*
 * Shows a sprite that follows the mouse, driven by global show and hide events. A show event
 * initializes the view with a PhantomCursorFollowerModel, activates the body and hooks OnUpdate
 * into the shared per-frame event. Each frame the view either snaps to the world cell under the
 * cursor or follows the raw mouse position, depending on the model's grid lock. Hiding deactivates
 * the body and unhooks the frame callback.
 */
using Extensions;
using Helpers;
using Helpers.Events;
using Helpers.Raycast;
using UI.Abstract;
using UI.SpriteDisplayers;
using UnityEngine;

namespace UI
{
    public class PhantomCursorFollowerView : BaseDataView<PhantomCursorFollowerModel>
    {
        #region INSPECTOR

        [SerializeField] private GameObject body;
        [SerializeField] private BaseSpriteDisplayer spriteDisplayer;
        [SerializeField] private RaycastHelper raycastHelper;

        #endregion

        #region METHODS

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Runs after base initialization and pushes the model's sprite key, opacity and
            // sorting order to the displayer.
            RefreshSprite();
            RefreshOpacity();
            RefreshSortingOrder();
        }

        private void Show()
        {
            body.SetActive(true);
            
            // Removing before adding keeps a single subscription when Show runs twice without a
            // Hide in between.
            Singleton<MonoBehaviourEventsProvider>.Instance.OnUpdateEvent -= OnUpdate;
            Singleton<MonoBehaviourEventsProvider>.Instance.OnUpdateEvent += OnUpdate;
        }

        private void Hide()
        {
            body.SetActive(false);
            
            Singleton<MonoBehaviourEventsProvider>.Instance.OnUpdateEvent -= OnUpdate;
        }

        #endregion

        #region EVENTS

        private void OnShowPhantomCursorFollower(PhantomCursorFollowerModel model)
        {
            // Initialize comes first so Data is set before OnUpdate starts running each frame.
            Initialize(model);
            Show();
        }

        private void OnHidePhantomCursorFollower()
        {
            Hide();
        }
        
        private void RefreshSprite()
        {
            spriteDisplayer.Initialize(Data.SpriteAddressable);
        }

        private void RefreshOpacity()
        {
            var spriteDisplayerColor = spriteDisplayer.GetColor();
            // Takes the displayer's current color and passes it through SetA with the model's
            // opacity, so only alpha is meant to change.
            spriteDisplayer.SetColor(spriteDisplayerColor.SetA(Data.Opacity));
        }
        
        private void RefreshSortingOrder()
        {
            spriteDisplayer.SetSortingOrder(Data.SortingOrder);
        }
        
        private void OnUpdate()
        {
            if (Data == null)
            {
                return;
            }

            if (Data.IsGridLocked)
            {
                // Grid-locked mode moves to the position of the WorldCellView that owns the
                // raycast hit; if nothing is hit or no cell owns the hit, the follower stays at
                // its last position.
                var cellUnderCursor = raycastHelper.GetObjectBelowCursor();
                
                if (cellUnderCursor == null)
                {
                    return;
                }

                var cellView = cellUnderCursor.GetComponentInParent<WorldBuilding.WorldCellView>();

                if (cellView == null)
                {
                    return;
                }
                
                transform.position = cellView.Data.Positionable.Position;
            }
            else
            {
                // Free mode converts the mouse screen position to world space and keeps only X and
                // Y.
                transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition).ToVector2XY();
            }
        }

        private void OnEnable()
        {
            GlobalEventsHelper.OnShowPhantomCursorFollowerEvent += OnShowPhantomCursorFollower;
            GlobalEventsHelper.OnHidePhantomCursorFollowerEvent += OnHidePhantomCursorFollower;
        }

        private void OnDisable()
        {
            GlobalEventsHelper.OnShowPhantomCursorFollowerEvent -= OnShowPhantomCursorFollower;
            GlobalEventsHelper.OnHidePhantomCursorFollowerEvent -= OnHidePhantomCursorFollower;
        }

        private void OnDestroy()
        {
            // Unhooks here as well, because a view destroyed while shown would otherwise stay
            // subscribed to the singleton.
            Singleton<MonoBehaviourEventsProvider>.Instance.OnUpdateEvent -= OnUpdate;
        }

        #endregion
    }
}
