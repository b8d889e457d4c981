/*
 * Spawns one view per data item under its container from a single prefab. Views made by an earlier
 * call are reused in order, each is initialized with its item, and the ones left over are hidden.
 */
using System.Collections.Generic;
using UI.Abstract;
using UnityEngine;

namespace Helpers.Spawners
{
    public class ViewSpawner : MonoBehaviour
    {
        #region INSPECTOR

        [SerializeField] private GameObject prefab;
        [SerializeField] private Transform container;

        #endregion

        #region FIELDS

        private List<GameObject> _spawnedViews = new List<GameObject>();

        #endregion

        #region METHODS

        public IEnumerable<TView> Spawn<TData, TView>(IEnumerable<TData> items) where TView : BaseDataView<TData>
        {
            List<TView> views = new List<TView>();
            foreach (TData item in items)
            {
                if (views.Count == _spawnedViews.Count)
                    _spawnedViews.Add(Instantiate(prefab, container));

                GameObject viewObject = _spawnedViews[views.Count];
                viewObject.SetActive(true);
                TView view = viewObject.GetComponent<TView>();
                view.Initialize(item);
                views.Add(view);
            }

            DisableAllAfterIndex(views.Count);
            return views;
        }

        public void DisableAllAfterIndex(int index)
        {
            for (int i = index; i < _spawnedViews.Count; i++)
            {
                _spawnedViews[i].SetActive(false);
            }
        }

        #endregion
    }
}
