/*
 * The object palette, shown while the place-objects tool is selected: one category per item table
 * (tiles and lake and road tiles grid-locked, props free) and the items of the chosen category.
 * Choosing an item makes it the object to place and shows it under the cursor; items added to a
 * table appear in its category. The mass-replace button puts the chosen item on every tile, the
 * upload button opens the upload panel.
 */
using System.Collections.Generic;
using System.Linq;
using Database;
using Database.Items;
using Database.Tables;
using Helpers.Events;
using Helpers.Spawners;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ObjectsCollectionPanel : MonoBehaviour
    {
        #region INSPECTOR

        [SerializeField] private GameObject panelObject;
        [SerializeField] private ViewSpawner categoriesSpawner;
        [SerializeField] private ViewSpawner itemsSpawner;
        [SerializeField] private Button massReplaceButton;
        [SerializeField] private Button uploadButton;
        [SerializeField] private float phantomOpacity = 0.5f;

        #endregion

        #region FIELDS

        private readonly List<(CellItemsTable table, ObjectsCollectionCategoryModel category)> _categories = new List<(CellItemsTable, ObjectsCollectionCategoryModel)>();
        private List<ObjectsCollectionItemView> _itemViews = new List<ObjectsCollectionItemView>();
        private ObjectsCollectionCategoryModel _currentCategory;
        private CellItem _currentItem;

        #endregion

        #region METHODS

        private void Awake()
        {
            AddCategory(DatabaseManager.CellItemsTable, true, 0);
            AddCategory(DatabaseManager.ForestLakeTable, true, 0);
            AddCategory(DatabaseManager.ForestRoadTable, true, 0);
            AddCategory(DatabaseManager.ForestBottomPropsTable, false, 1);
            AddCategory(DatabaseManager.ForestTopPropsTable, false, 1);

            var categoryViews = categoriesSpawner.Spawn<ObjectsCollectionCategoryModel, ObjectsCollectionCategoryView>(_categories.Select(c => c.category)).ToList();

            foreach (var categoryView in categoryViews)
            {
                categoryView.OnToggleValueChangedEvent += OnCategoryToggleValueChanged;
            }

            categoryViews.First().Select();
            Hide();
        }

        private void AddCategory(CellItemsTable table, bool isGridLocked, int sortingOrder)
        {
            var category = new ObjectsCollectionCategoryModel(table.Items.ToList(), isGridLocked, sortingOrder);
            category.OnItemAddedEvent += OnCategoryItemAdded;
            table.OnItemAddedEvent += category.InsertItem;
            _categories.Add((table, category));
        }

        private void ShowItems(ObjectsCollectionCategoryModel category)
        {
            _currentCategory = category;

            for (var i = 0; i < _itemViews.Count; i++)
            {
                _itemViews[i].OnClickedEvent -= OnItemClicked;
            }

            _itemViews = itemsSpawner.Spawn<CellItem, ObjectsCollectionItemView>(category.Items).ToList();

            for (var i = 0; i < _itemViews.Count; i++)
            {
                _itemViews[i].OnClickedEvent += OnItemClicked;
            }
        }

        private void Show()
        {
            panelObject.SetActive(true);
        }

        private void Hide()
        {
            panelObject.SetActive(false);
        }

        #endregion

        #region EVENTS

        private void OnCategoryToggleValueChanged(ObjectsCollectionCategoryModel category, bool isSelected)
        {
            if (isSelected)
            {
                ShowItems(category);
            }
        }

        private void OnCategoryItemAdded(ObjectsCollectionCategoryModel category, CellItem cellItem)
        {
            if (category == _currentCategory)
            {
                ShowItems(category);
            }
        }

        private void OnItemClicked(CellItem cellItem)
        {
            _currentItem = cellItem;

            GlobalEventsHelper.InvokeOnObjectPlacementToolGridLockChanged(_currentCategory.IsGridLocked);
            GlobalEventsHelper.InvokeOnObjectToPlaceSelected(cellItem);
            GlobalEventsHelper.InvokeOnShowPhantomCursorFollower(new PhantomCursorFollowerModel(cellItem.SpriteAddressable,
                phantomOpacity, _currentCategory.SortingOrder, _currentCategory.IsGridLocked));
        }

        private void OnMassReplaceButtonClicked()
        {
            if (_currentItem != null)
            {
                GlobalEventsHelper.InvokeOnMassReplacementCommandIssued(_currentItem);
            }
        }

        private void OnUploadButtonClicked()
        {
            GlobalEventsHelper.InvokeOnUploadAssetCommandIssuedEvent();
        }

        private void OnObjectsCollectionSelected()
        {
            Show();
        }

        private void OnObjectsCollectionUnselected()
        {
            Hide();
            GlobalEventsHelper.InvokeOnHidePhantomCursorFollower();
        }

        private void OnEnable()
        {
            massReplaceButton.onClick.AddListener(OnMassReplaceButtonClicked);
            uploadButton.onClick.AddListener(OnUploadButtonClicked);

            GlobalEventsHelper.OnObjectsCollectionSelectedEvent += OnObjectsCollectionSelected;
            GlobalEventsHelper.OnObjectsCollectionUnselectedEvent += OnObjectsCollectionUnselected;
        }

        private void OnDisable()
        {
            massReplaceButton.onClick.RemoveListener(OnMassReplaceButtonClicked);
            uploadButton.onClick.RemoveListener(OnUploadButtonClicked);

            GlobalEventsHelper.OnObjectsCollectionSelectedEvent -= OnObjectsCollectionSelected;
            GlobalEventsHelper.OnObjectsCollectionUnselectedEvent -= OnObjectsCollectionUnselected;
        }

        private void OnDestroy()
        {
            foreach (var (table, category) in _categories)
            {
                table.OnItemAddedEvent -= category.InsertItem;
            }
        }

        #endregion
    }
}
