/*
 * Groups palette cell items into one category with fixed grid-lock and sorting settings, and
 * announces each item that InsertItem adds.
 */
using System.Collections.Generic;
using Database.Items;

public class ObjectsCollectionCategoryModel
{
    public List<CellItem> Items { get; }
    public bool IsGridLocked { get; }
    public int SortingOrder { get; }

    public event System.Action<ObjectsCollectionCategoryModel, CellItem> OnItemAddedEvent;

    public ObjectsCollectionCategoryModel(List<CellItem> items, bool isGridLocked, int sortingOrder)
    {
        Items = items;
        IsGridLocked = isGridLocked;
        SortingOrder = sortingOrder;
    }

    public void InsertItem(CellItem cellItem)
    {
        // New items go to index 0, so the latest insert is listed first.
        Items.Insert(0, cellItem);
        OnItemAddedEvent?.Invoke(this, cellItem);
    }
}
