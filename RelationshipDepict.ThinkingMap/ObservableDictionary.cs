using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 可通知字典: a dictionary that tells bindings when an entry is added, replaced, removed or cleared.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableDictionary()
        {
        }

        public ObservableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }

        public new TValue this[TKey key]
        {
            get
            {
                // A missing key reads as the default value, as the callers read style keys without a check.
                TValue value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
                OnChanged(key);
            }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            OnChanged(key);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public new bool Remove(TKey key)
        {
            bool removed = base.Remove(key);
            if (removed)
            {
                OnChanged(key);
            }
            return removed;
        }

        public new void Clear()
        {
            base.Clear();
            OnChanged(default(TKey));
        }

        private void OnChanged(TKey key)
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
