// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.PresentationFrameworkCollection.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public abstract partial class PresentationFrameworkCollection<T> : DependencyObject, IList<T>, IList
    {
        readonly List<T> items = new List<T>();

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return items; } }

        public T this[int index]
        {
            get { return items[index]; }
            set { var old = items[index]; items[index] = value; OnRemoved(old, index); OnAdded(value, index); }
        }

        object IList.this[int index] { get { return this[index]; } set { this[index] = (T)value; } }

        public void Add(T value) { Insert(items.Count, value); }
        public void Insert(int index, T value) { items.Insert(index, value); OnAdded(value, index); }
        public bool Remove(T value)
        {
            var i = items.IndexOf(value);
            if (i < 0) return false;
            RemoveAt(i);
            return true;
        }
        public void RemoveAt(int index) { var old = items[index]; items.RemoveAt(index); OnRemoved(old, index); }
        public void Clear()
        {
            var old = items.ToArray();
            items.Clear();
            OnCleared(old);
        }
        public bool Contains(T value) { return items.Contains(value); }
        public int IndexOf(T value) { return items.IndexOf(value); }
        public void CopyTo(T[] array, int index) { items.CopyTo(array, index); }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

        int IList.Add(object value) { Add((T)value); return items.Count - 1; }
        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }
        void IList.Insert(int index, object value) { Insert(index, (T)value); }
        void IList.Remove(object value) { if (value is T) Remove((T)value); }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }

        internal virtual void OnAdded(T item, int index) { }
        internal virtual void OnRemoved(T item, int index) { }
        internal virtual void OnCleared(T[] old) { for (int i = 0; i < old.Length; i++) OnRemoved(old[i], 0); }
    }
}
