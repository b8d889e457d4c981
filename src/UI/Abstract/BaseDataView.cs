/*
 * Base of every view that shows one data item. Initialize swaps the shown item: the old one is
 * released first through OnUnInitialized, then the new one is set and OnInitialized runs, also
 * for null. UnInitialize releases the current item and does nothing when none was set.
 */
using UnityEngine;

namespace UI.Abstract
{
    public abstract class BaseDataView<T> : MonoBehaviour
    {
        #region FIELDS

        private bool _isInitialized = false;

        #endregion

        #region PROPERTIES

        public T Data { get; private set; }

        #endregion

        #region METHODS

        public void Initialize(T data)
        {
            UnInitialize();
            Data = data;
            _isInitialized = true;
            OnInitialized();
        }

        public void UnInitialize()
        {
            if (!_isInitialized)
                return;

            OnUnInitialized();
            _isInitialized = false;
            Data = default;
        }

        protected virtual void OnInitialized()
        {
        }

        protected virtual void OnUnInitialized()
        {
        }

        #endregion
    }
}
