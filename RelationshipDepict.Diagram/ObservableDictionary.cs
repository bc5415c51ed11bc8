/*
 * Extends Dictionary with notifications. Each Add, indexer set, successful Remove and Clear raises
 * PropertyChanged for Count and Item[], followed by a Reset CollectionChanged.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 可通知变化的字典：增删改时发出集合变化与 Count、Item[] 属性变化
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These members hide the base ones with new rather than overriding them. Only calls made
        /// through an ObservableDictionary-typed reference raise events; calls through Dictionary
        /// or its interfaces do not.
        /// </summary>
        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set
            {
                base[key] = value;
                // Notifies even when the key already held the same value.
                OnChanged();
            }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            OnChanged();
        }

        public new bool Remove(TKey key)
        {
            var removed = base.Remove(key);
            // A missing key returns false and raises nothing.
            if (removed)
            {
                OnChanged();
            }
            return removed;
        }

        public new void Clear()
        {
            base.Clear();
            OnChanged();
        }

        private void OnChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            // Reset is used because a dictionary has no item indices to report, so listeners must
            // re-read the whole collection.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
