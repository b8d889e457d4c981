/*
 * Inspector for a single selected world cell. The global item-selected event binds the cell and
 * shows the panel. The panel displays the cell's sprite, its tile size in pixels and its
 * player-collider state, and refreshes on the cell's sprite and scale change events. Its toggle
 * enables or disables the cell's player collider, and its clear button clears the cell's sprite.
 * Unselecting unbinds and hides the panel, and both global events are followed only while enabled.
 */
using WorldBuilding.UI.InspectorPanels.Abstract;
using UI;
using UI.Abstract;
using UI.SpriteDisplayers;
using UnityEngine;
using UnityEngine.UI;
using Extensions;
using Helpers.Events;
using TMPro;

namespace WorldBuilding.UI.InspectorPanels
{
	public class SelectInspectorPanel : BaseDataView<WorldCellModel>
	{
		[SerializeField] private BaseSpriteDisplayer imageSpriteDisplayer;
		[SerializeField] private Toggle playerColliderToggle;
		[SerializeField] private TMP_Text scaleText;

		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private Button clearTileButton;
		[SerializeField] private Button generateButton;
		[SerializeField] private TMP_InputField textPromptInputField;
		[SerializeField] private UIBoxCollider boxCollider;

		private void Awake()
		{
			Hide();
		}
		protected override void OnInitialized()
		{
			base.OnInitialized();
			RefreshSpriteImage();
			RefreshScaleText();
			RefreshEnableColliderToggle();
			playerColliderToggle.onValueChanged.AddListener(OnPlayerColliderToggleValueChanged);
			generateButton.onClick.AddListener(OnGenerateButtonClicked);
			clearTileButton.onClick.AddListener(OnClearTileButtonClicked);

			// These subscriptions keep the panel current when the cell's sprite or scale is
			// changed elsewhere.
			Data.SpriteHolder.OnSpriteAddressableChangedEvent += OnSpriteAddressableChanged;
			Data.Scalable.OnScaleMultiplierChangedEvent += OnScaleMultiplierChanged;
		}
		protected override void OnUnInitialized()
		{
			base.OnUnInitialized();
			playerColliderToggle.onValueChanged.RemoveListener(OnPlayerColliderToggleValueChanged);
			generateButton.onClick.RemoveListener(OnGenerateButtonClicked);
			clearTileButton.onClick.RemoveListener(OnClearTileButtonClicked);
			// Unsubscribes from Data, so Data must still be the cell that was bound in
			// OnInitialized.
			Data.SpriteHolder.OnSpriteAddressableChangedEvent -= OnSpriteAddressableChanged;
			Data.Scalable.OnScaleMultiplierChangedEvent -= OnScaleMultiplierChanged;
		}


		private void OnPlayerColliderToggleValueChanged(bool value)
		{
			Data.PlayerCollider.SetIsEnabled(value);
		}

		private void OnGenerateButtonClicked()
		{
			string textInput = textPromptInputField.text;
		}
		private void OnClearTileButtonClicked()
		{
			Data.SpriteHolder.Clear();
		}

		private void OnSpriteAddressableChanged()
		{
			RefreshSpriteImage();
		}

		private void OnScaleMultiplierChanged()
		{
			RefreshScaleText();
		}

		private void OnWorldItemSelected(WorldCellModel data)
		{
			Initialize(data);
			Show();
		}

		private void OnWorldItemUnselected()
		{
			UnInitialize();
			Hide();
		}

		private void RefreshEnableColliderToggle()
		{
			// SetIsOnWithoutNotify syncs the toggle without raising onValueChanged, so a refresh
			// never writes back to the collider.
			playerColliderToggle.SetIsOnWithoutNotify(Data.PlayerCollider.IsEnabled);
		}

		private void RefreshSpriteImage()
		{
			imageSpriteDisplayer.Initialize(Data.SpriteHolder.SpriteAddressable);
		}

		private void RefreshScaleText()
		{
			// Uses 16 pixels per unit, the same as generated sprites. A multiplier of 1.3 gives
			// 20.8, which is truncated to "Tile size: 20x20".
			int pixelsPerUnit = 16;
			int tileSizeInPixels = (int)(pixelsPerUnit * Data.Scalable.ScaleMultiplier);
			scaleText.text = $"Tile size: {tileSizeInPixels}x{tileSizeInPixels}";
		}

		private void Show()
		{
			// The UI collider is active only while the panel is visible.
			boxCollider.SetColliderActive(true);
			canvasGroup.Enable();
		}

		private void Hide()
		{
			boxCollider.SetColliderActive(false);
			canvasGroup.Disable();
		}

		private void OnEnable()
		{
			GlobalEventsHelper.OnWorldItemSelectedEvent += OnWorldItemSelected;
			GlobalEventsHelper.OnWorldItemUnselectedEvent += OnWorldItemUnselected;
		}

		private void OnDisable()
		{
			GlobalEventsHelper.OnWorldItemSelectedEvent -= OnWorldItemSelected;
			GlobalEventsHelper.OnWorldItemUnselectedEvent -= OnWorldItemUnselected;
		}
	}
}
