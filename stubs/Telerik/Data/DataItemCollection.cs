// Stands in for Telerik.Windows.Data.DataItemCollection (Telerik UI for WPF): the grid's rows as they are shown (its items source after filtering).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Telerik.Windows.Data
{
    public class DataItemCollection : IList, INotifyCollectionChanged
    {
        private readonly ItemCollection view;

        internal DataItemCollection(ItemCollection view)
        {
            this.view = view;
            ((INotifyCollectionChanged)view).CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return view.Count; }
        }

        public object this[int index]
        {
            get { return view[index]; }
            set { throw new NotSupportedException(); }
        }

        public int IndexOf(object value)
        {
            return view.IndexOf(value);
        }

        public bool Contains(object value)
        {
            return view.Contains(value);
        }

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)view).GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)view).CopyTo(array, index);
        }

        internal void Refresh()
        {
            view.Refresh();
        }

        internal Predicate<object> Filter
        {
            get { return view.Filter; }
            set { view.Filter = value; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        int IList.Add(object value) { throw new NotSupportedException(); }

        void IList.Clear() { throw new NotSupportedException(); }

        void IList.Insert(int index, object value) { throw new NotSupportedException(); }

        void IList.Remove(object value) { throw new NotSupportedException(); }

        void IList.RemoveAt(int index) { throw new NotSupportedException(); }
    }
}
