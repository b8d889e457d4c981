/*
 * Shows a cell's position as "Position: (x;y)" and loads the cell's sprite into the image
 * displayer.
 */
using TMPro;
using UI.Abstract;
using UI.SpriteDisplayers;
using UnityEngine;

namespace WorldBuilding.UI
{
    public class WorldCellViewDescriptionView : BaseDataView<WorldCellModel>
    {
        [SerializeField]
        private BaseSpriteDisplayer imageSpriteDisplayer = default;
        [SerializeField]
        private TMP_Text positionText = default;

        /// <summary>
        /// Both are filled only here, so the view shows the values as they were at initialization.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            RefreshPositionText();
            RefreshCellImage();
        }

        private void RefreshPositionText()
        {
            positionText.text = $"Position: ({Data.Positionable.Position.x};{Data.Positionable.Position.y})";
        }

        private void RefreshCellImage()
        {
            imageSpriteDisplayer.Initialize(Data.SpriteHolder.SpriteAddressable);
        }
    }
}
