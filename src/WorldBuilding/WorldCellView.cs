/*
 * Renders one world grid cell model as a sprite with two polygon colliders, keeping transform,
 * sprite, sorting order, flips, tint and colliders in step with the model. On initialization it
 * pushes the current model state onto the components, then subscribes to each sub-model's change
 * events, and uninitialization removes the same handlers. The sprite is loaded asynchronously. The
 * raycast and player colliders are rebuilt only after a non-empty sprite arrives, so their shapes
 * follow the sprite that is actually shown.
 */
using System;
using UnityEngine;
using UI.Abstract;

namespace WorldBuilding
{
    public class WorldCellView : BaseDataView<WorldCellModel>
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        /// <summary>
        /// Collider for pointer raycasts; its shape comes from the model's stored points or, when
        /// those are not valid, from the sprite itself.
        /// </summary>
        [SerializeField] private PolygonCollider2D raycastPolygonCollider2D;
        /// <summary>
        /// Collider for player collision; its shape is emptied and the collider disabled while the
        /// model's player collider is invalid or switched off.
        /// </summary>
        [SerializeField] private PolygonCollider2D playerPolygonCollider2D;

        #region Set Up

        protected override void OnInitialized()
        {
            base.OnInitialized();
            
            // Applies the current model state before subscribing, so the view is correct even if
            // no change event ever fires. RefreshSprite returns before the sprite has loaded, so
            // the sprite and colliders appear later.
            RefreshPosition();
            RefreshRotation();
            RefreshScale();
            RefreshSprite();
            RefreshSpriteSortingOrder();
            RefreshFlips();
            RefreshGameObjectName();
            
            // Every handler added here needs a matching removal in OnUnInitialized, or the model
            // keeps calling into this view after it is gone.
            Data.PlayerCollider.OnIsEnabledChangedEvent += OnPlayerColliderIsEnabledChanged;
            Data.Positionable.OnPositionChangedEvent += OnPositionChanged;
            Data.SpriteHolder.OnSpriteAddressableChangedEvent += OnSpriteAddressableChanged;
            Data.SpriteHolder.OnSortingOrderChangedEvent += OnSortingOrderChanged;
            Data.Highlightable.OnIsSelectedChangedEvent += OnIsHighlightedChanged;
            Data.Selectable.OnIsSelectedChangedEvent += OnIsSelectedChanged;
            Data.Scalable.OnScaleMultiplierChangedEvent += OnScaleMultiplierChanged;
            Data.Rotateable.OnRotationEulerChangedEvent += OnRotationEulerChanged;
            Data.Flippable.OnIsFlippedHorizontallyChangedEvent += OnIsFlippedHorizontallyChanged;
            Data.Flippable.OnIsFlippedVerticallyChangedEvent += OnIsFlippedVerticallyChanged;
        }

        protected override void OnUnInitialized()
        {
            base.OnUnInitialized();
            
            Data.PlayerCollider.OnIsEnabledChangedEvent -= OnPlayerColliderIsEnabledChanged;
            Data.Positionable.OnPositionChangedEvent -= OnPositionChanged;
            Data.SpriteHolder.OnSpriteAddressableChangedEvent -= OnSpriteAddressableChanged;
            Data.SpriteHolder.OnSortingOrderChangedEvent -= OnSortingOrderChanged;
            Data.Highlightable.OnIsSelectedChangedEvent -= OnIsHighlightedChanged;
            Data.Selectable.OnIsSelectedChangedEvent -= OnIsSelectedChanged;
            Data.Scalable.OnScaleMultiplierChangedEvent -= OnScaleMultiplierChanged;
            Data.Rotateable.OnRotationEulerChangedEvent -= OnRotationEulerChanged;
            Data.Flippable.OnIsFlippedHorizontallyChangedEvent -= OnIsFlippedHorizontallyChanged;
            Data.Flippable.OnIsFlippedVerticallyChangedEvent -= OnIsFlippedVerticallyChanged;
        }

        #endregion
        
        /// <summary>
        /// Called by the grid view to switch pointer hits on or off for cells that have no sprite.
        /// </summary>
        public void EnableRaycastCollider(bool value)
        {
            raycastPolygonCollider2D.enabled = value;
        }

        /// <summary>
        /// Treats the two points as opposite corners of an axis-aligned rectangle, in any order,
        /// with inclusive edges, and tests only the transform position, not the sprite bounds.
        /// Example: start (3,5) and end (1,2) give x 1..3 and y 2..5, so a cell at (3,2) is inside
        /// and one at (3.1,2) is not.
        /// </summary>
        public bool IsInArea(Vector2 areaStart, Vector2 areaEnd)
        {
            float minX = Mathf.Min(areaStart.x, areaEnd.x);
            float maxX = Mathf.Max(areaStart.x, areaEnd.x);
            float minY = Mathf.Min(areaStart.y, areaEnd.y);
            float maxY = Mathf.Max(areaStart.y, areaEnd.y);

            Vector3 position = transform.position;
            bool xInRange = (position.x >= minX && position.x <= maxX);
            bool yInRange = (position.y >= minY && position.y <= maxY);
            
            return xInRange && yInRange;
        }

        private void RefreshFlips()
        {
            spriteRenderer.flipX = Data.Flippable.IsFlippedHorizontally;
            spriteRenderer.flipY = Data.Flippable.IsFlippedVertically;
        }

        private void OnIsFlippedHorizontallyChanged() => RefreshFlips();
        private void OnIsFlippedVerticallyChanged() => RefreshFlips();

        private void OnRotationEulerChanged() => RefreshRotation();
        private void OnScaleMultiplierChanged() => RefreshScale();

        private void OnPositionChanged()
        {
            RefreshPosition();
            RefreshGameObjectName();
        }

        private void OnSpriteAddressableChanged() => RefreshSprite();
        private void OnSortingOrderChanged() => RefreshSpriteSortingOrder();

        /// <summary>
        /// Highlight and selection share one tint, so both handlers recompute it from both flags.
        /// </summary>
        private void OnIsHighlightedChanged() => OnIsSelectedChanged();

        /// <summary>
        /// Gray while the cell is selected, highlighted or both; white only when neither flag is
        /// set.
        /// </summary>
        private void OnIsSelectedChanged()
        {
            spriteRenderer.color = Data.Selectable.IsSelected || Data.Highlightable.IsSelected ? 
                                Color.gray : 
                                Color.white;
        }
        
        private void OnPlayerColliderIsEnabledChanged() => RefreshPlayerColliderInteractivity();

        /// <summary>
        /// Prefers the model's stored raycast polygon. Otherwise it borrows Unity's automatic
        /// shape: a temporary PolygonCollider2D added beside the SpriteRenderer is filled from the
        /// current sprite, then its offset and paths are copied onto the raycast collider. This
        /// must run after the sprite is assigned, or the copied shape belongs to the previous
        /// sprite.
        /// </summary>
        private void RefreshRaycastCollider()
        {
            if (Data.RaycastCollider.IsValid())
            {
                raycastPolygonCollider2D.points = Data.RaycastCollider.Points;
                return;
            }

            var generatedPolygon2D = spriteRenderer.gameObject.AddComponent<PolygonCollider2D>();

            //Copy
            raycastPolygonCollider2D.offset = generatedPolygon2D.offset;
            raycastPolygonCollider2D.pathCount = generatedPolygon2D.pathCount;

            // pathCount is set first so the target holds exactly as many paths as the generated
            // collider; Destroy below removes the temporary collider only at the end of the frame.
            for (int i = 0; i < generatedPolygon2D.pathCount; i++)
            {
                var path = generatedPolygon2D.GetPath(i);
                raycastPolygonCollider2D.SetPath(i, path);
            }
            
            //Destroy generated
            Destroy(generatedPolygon2D);
        }
        
        /// <summary>
        /// When the player collider can be used, its offset and points come from the model.
        /// Otherwise the shape is emptied, every path included, so nothing can collide with it. The
        /// enabled state is applied last through the same check.
        /// </summary>
        private void RefreshPlayerCollider()
        {
            if (CanEnablePlayerCollider())
            {
                playerPolygonCollider2D.offset = Data.PlayerCollider.Offset;
                playerPolygonCollider2D.points = Data.PlayerCollider.Points;
            }
            else
            {
                playerPolygonCollider2D.offset = Vector2.zero;
                playerPolygonCollider2D.points = Array.Empty<Vector2>();
                playerPolygonCollider2D.pathCount = 0;
            }
            
            RefreshPlayerColliderInteractivity();
        }

        /// <summary>
        /// Requires both a valid shape and the model's enabled flag.
        /// </summary>
        private bool CanEnablePlayerCollider()
        {
            return Data.PlayerCollider.IsValid() && Data.PlayerCollider.IsEnabled;
        }

        /// <summary>
        /// Only toggles enabled; the shape itself is rewritten only by RefreshPlayerCollider after
        /// a sprite load.
        /// </summary>
        private void RefreshPlayerColliderInteractivity()
        {
            playerPolygonCollider2D.enabled = CanEnablePlayerCollider();
        }
        
        /// <summary>
        /// Uniform scale on all three axes: a multiplier of 2 gives (2,2,2).
        /// </summary>
        private void RefreshScale() => transform.localScale = Data.Scalable.ScaleMultiplier * Vector3.one;

        /// <summary>
        /// Callers cannot await this async void method. An empty holder clears the sprite and
        /// disables the player collider without touching either collider shape.
        /// </summary>
        private async void RefreshSprite()
        {
            bool isSpriteEmpty = Data.SpriteHolder.IsEmpty();

            if (isSpriteEmpty)
            {
                spriteRenderer.sprite = null;
                playerPolygonCollider2D.enabled = false;
                return;
            }

            string spriteAddressable = Data.SpriteHolder.SpriteAddressable;
            Sprite sprite = await SpriteLoader.LoadSprite(spriteAddressable);

            // After the await, the view may have been destroyed (Unity's overloaded == reports
            // destroyed objects as null), lost its data, or been asked for another sprite. Any of
            // these discards the result, so if loads for A and then B overlap and A finishes last,
            // B's sprite is kept.
            if (this == null || Data?.SpriteHolder.SpriteAddressable != spriteAddressable)
            {
                return;
            }

            spriteRenderer.sprite = sprite;
            // Sorting uses the sprite's pivot rather than its center.
            spriteRenderer.spriteSortPoint = SpriteSortPoint.Pivot;

            // Both colliders are rebuilt from the sprite just assigned, so these calls must follow
            // the assignment.
            RefreshRaycastCollider();
            RefreshPlayerCollider();
        }


        /// <summary>
        /// Rotates around the z axis only; the x and y euler angles are reset to 0.
        /// </summary>
        private void RefreshRotation() => transform.eulerAngles = Vector3.forward * Data.Rotateable.RotationEuler;

        private void RefreshPosition()
        {
            Vector2 position = Data.Positionable.Position;
            
            // z is forced to 0, so every cell lies in one plane.
            transform.position = new Vector3(position.x, position.y, 0);
        }

        private void RefreshGameObjectName()
        {
        }

        private void RefreshSpriteSortingOrder() => spriteRenderer.sortingOrder = Data.SpriteHolder.SortingOrder;
    }
}
