/*
 * Panel that generates a sprite from a text prompt plus a width and height. The request goes
 * through PipelineRequester. Its callback wraps the returned texture as a sprite under a new
 * unique address and registers it with SpriteLoader. It then inserts a new cell item into the
 * bottom props table or the cell items table, depending on the prop toggle, previews it, and
 * passes the second result value to AIDB.SaveSprite. The panel starts hidden and opens or closes
 * on the global open-AI-UI event, with handlers attached only while enabled.
 */
using System.IO;
using System;
using Database;
using Database.Items;
using Database.Tables;
using Generation;
using Helpers.Events;
using Extensions;
using TMPro;
using UI.Abstract;
using UI.SpriteDisplayers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace WorldBuilding.UI.InspectorPanels
{
	public class AIGenerationUI : BaseDataView<WorldCellModel>
	{
		[SerializeField] private BaseSpriteDisplayer imageSpriteDisplayer;
		[SerializeField] private Button generateButton;
		[SerializeField] private Button closeButton;
		[SerializeField] private TMP_InputField textPromptInputField;
		[SerializeField] private TMP_InputField widthPromptInputField;
		[SerializeField] private TMP_InputField heightPromptInputField;
		[SerializeField] private Toggle isPropToggle;
		[SerializeField] private GameObject panelObject;
		private void Awake()
		{
			Hide();
			OnInitialized();
		}

		private void OnGenerateButtonClicked()
		{
			string textPrompt = textPromptInputField.text;
			string widthPrompt = widthPromptInputField.text;
			string heightPrompt = heightPromptInputField.text;

			// Any empty field cancels the click silently.
			if(String.IsNullOrEmpty(textPrompt) || String.IsNullOrEmpty(widthPrompt) || String.IsNullOrEmpty(heightPrompt))
			{
				return;
			}
			
			// Int32.Parse accepts only integer text, so input such as "64px" throws before any
			// request is sent.
			int width = Int32.Parse(widthPrompt);
			int height = Int32.Parse(heightPrompt);

			PipelineRequester.Instance.GenerateWithText(textPrompt, width, height, (output) =>
			{
				// The rect uses the requested size. At 16 pixels per unit, a 32x32 image spans 2x2
				// world units.
				Sprite generatedSprite = Sprite.Create(
					output.Item1,
					new Rect(0f, 0f, width, height),
					new Vector2(0.5f, 0.5f),
					16f
				);

				string uniqueId = Guid.NewGuid().ToString().Replace("-", "");
				string spritePath = $"sprite_idimage/png{uniqueId}";

				SpriteLoader.AddSprite(spritePath, generatedSprite);

				// The toggle is read when the result arrives, not when the button was clicked.
				CellItemsTable table = isPropToggle.isOn ? DatabaseManager.ForestBottomPropsTable : DatabaseManager.CellItemsTable;

				CellColliderData playerCollider = new CellColliderData(Vector2.zero, new Vector2[0], true);
				CellColliderData raycastCollider = new CellColliderData(Vector2.zero, new Vector2[0], true);

				CellItem item = new CellItem(spritePath, playerCollider, raycastCollider, true);
				
				table.InsertItem(item);

				imageSpriteDisplayer.Initialize(spritePath);

				AIDB.Instance.SaveSprite(
					"1234",
					output.Item2,
					1,
					width,
					height,
					"Custom",
					isPropToggle.isOn ? "1" : "2",
					(d) =>
					{
					}
				);
			});
		}
		private void OnClearTileButtonClicked()
		{
			textPromptInputField.text = String.Empty;
			imageSpriteDisplayer.Initialize(String.Empty);
		}

		private void Show()
		{
			panelObject.SetActive(true);
		}

		private void Hide()
		{
			panelObject.SetActive(false);
		}

		private void OnOpenAIUI()
		{
			if(panelObject.activeSelf)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}


		/// <summary>
		/// Each enable clears the prompt and the preview, while width and height keep their text.
		/// </summary>
		private void OnEnable()
		{
			OnClearTileButtonClicked();

			generateButton.onClick.AddListener(OnGenerateButtonClicked);
			closeButton.onClick.AddListener(Hide);
			GlobalEventsHelper.OnOpenAIUIEvent += OnOpenAIUI;
			
		}

		private void OnDisable()
		{

			GlobalEventsHelper.OnOpenAIUIEvent -= OnOpenAIUI;
			generateButton.onClick.RemoveListener(OnGenerateButtonClicked);
			closeButton.onClick.RemoveListener(Hide);
		}
	}	
}
