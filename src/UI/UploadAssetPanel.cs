/*
 * Panel that turns a sprite into a new CellItem entry in the database. A global upload command
 * initializes it with an empty CellItem and shows it; the upload button builds a sprite and hands
 * it to OnSpriteCreated, which previews it, hides the panel, registers the sprite with
 * SpriteLoader under a new unique key and inserts a CellItem with that key into one of two tables.
 * Visibility is handled through the CanvasGroup alone, so the object stays active and keeps its
 * event subscriptions.
 */
using System;
using Database;
using Database.Items;
using Database.Tables;
using Extensions;
using Helpers;
using Helpers.Events;
using TMPro;
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UploadAssetPanel : BaseDataView<CellItem>
    {
        #region INSPECTOR

        [SerializeField] private Image assetImage;
        [SerializeField] private TMP_Text assetNameText;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Button uploadButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button backgroundButton;
        
        [SerializeField] private Toggle isPropToggle;

        #endregion

        #region METHODS

        private void Awake()
        {
            // Starts hidden until an upload command arrives.
            Hide();
        }

        public void UploadImage()
        {
            var texture = new Texture2D(2, 2);
            // A pivot of Vector2.one / 2 places the pivot at the sprite's center.
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2.0f);
            
            OnSpriteCreated("TestFile", "TestMime", sprite);
        }

        private void OnSpriteCreated(string fileName, string mime, Sprite sprite)
        {
            assetNameText.text = $"{fileName} ({mime})";
            assetImage.sprite = sprite;
            assetImage.preserveAspect = true;
            assetImage.color = Color.white;

            Hide();

            // The dashless GUID is 32 hex characters, so two uploads with the same file name and
            // MIME type still get different keys.
            var guid = Guid.NewGuid().ToString().Replace("-", string.Empty);
            var name = $"{fileName}{mime}{guid}";
            
            // Registers the sprite in SpriteLoader under the same key the CellItem below stores as
            // its sprite key.
            SpriteLoader.AddSprite(name, sprite);

            // The prop toggle picks the table: forest bottom props when on, cell items otherwise.
            var table = isPropToggle.isOn ? DatabaseManager.ForestBottomPropsTable : DatabaseManager.CellItemsTable;

            var playerCollider = new CellColliderData(Vector2.zero, Array.Empty<Vector2>(), true);
            var raycastCollider = new CellColliderData(Vector2.zero, Array.Empty<Vector2>(), true);
            var cellItem = new CellItem(name, playerCollider, raycastCollider, true);
            
            table.InsertItem(cellItem);
        }

        private void OnUploadImage(string fileName, string mime, byte[] bytes)
        {
            var texture = new Texture2D(2, 2);
            // LoadImage resizes the texture to the decoded image, so the sprite rect below uses
            // the image's own width and height.
            texture.LoadImage(bytes);
            
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2.0f);
            
            OnSpriteCreated(fileName, mime, sprite);
        }

        private void Show()
        {
            canvasGroup.Enable();
        }

        private void Hide()
        {
            canvasGroup.Disable();
        }

        #endregion

        #region EVENTS

        private void OnUploadButtonClicked()
        {
            UploadImage();
        }
        
        private void OnCloseButtonClicked()
        {
            Hide();
        }
        
        private void OnBackgroundButtonClicked()
        {
            Hide();
        }
        
        private void OnUploadAssetCommandIssued()
        {
            Initialize(new CellItem());
            Show();
        }
        
        private void OnEnable()
        {
            GlobalEventsHelper.OnUploadAssetCommandIssuedEvent += OnUploadAssetCommandIssued;
            
            uploadButton.onClick.AddListener(OnUploadButtonClicked);
            closeButton.onClick.AddListener(OnCloseButtonClicked);
            backgroundButton.onClick.AddListener(OnBackgroundButtonClicked);
        }

        private void OnDisable()
        {
            GlobalEventsHelper.OnUploadAssetCommandIssuedEvent -= OnUploadAssetCommandIssued;
            
            uploadButton.onClick.RemoveListener(OnUploadButtonClicked);
            closeButton.onClick.RemoveListener(OnCloseButtonClicked);
            backgroundButton.onClick.RemoveListener(OnBackgroundButtonClicked);
        }
        #endregion
    }
}
