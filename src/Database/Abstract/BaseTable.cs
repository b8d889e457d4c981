/*
 * Generic table of rows with Ids. AddItem and InsertItem assign the next free Id, store the row,
 * then raise OnItemAddedEvent; lookups go by Id.
 */
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Database.Abstract
{
    [System.Serializable]
    public abstract class BaseTable<T> where T : BaseTableItem
    {
        public event System.Action<T> OnItemAddedEvent;

        /// <summary>
        /// Null until set by JSON or SetItems; the private setter still lets Newtonsoft fill it,
        /// and adding a row before then throws.
        /// </summary>
        [JsonProperty] public List<T> Items { get; private set; }

        public T GetItemById(ulong id)
        {
            return Items.FirstOrDefault(itm => itm.Id == id);
        }

        public void SetItems(IEnumerable<T> items)
        {
            Items = items.ToList();
        }

        public void InsertItem(T item)
        {
            var id = GetFreeId();

            item.Id = id;

            Items.Insert(0, item);
            
            OnItemAddedEvent?.Invoke(item);
        }

        public void AddItem(T item)
        {
            var id = GetFreeId();

            item.Id = id;

            Items.Add(item);
            
            OnItemAddedEvent?.Invoke(item);
        }

        public IEnumerable<T> GetItemsByIds(params ulong[] ids)
        {
            return Items.Where(itm => ids.Contains(itm.Id));
        }

        public bool IsEmpty()
        {
            return Items == null || Items.Count == 0;
        }

        /// <summary>
        /// Returns one past the largest Id, so Ids {1, 5, 3} give 6 and gaps are never reused; an
        /// empty table starts at 1.
        /// </summary>
        public ulong GetFreeId()
        {
            if (IsEmpty())
                return 1;

            var allIdsArray = Items.Select(itm => itm.Id).OrderBy(id => id).ToArray();

            return allIdsArray.Last() + 1;
        }
    }
}
