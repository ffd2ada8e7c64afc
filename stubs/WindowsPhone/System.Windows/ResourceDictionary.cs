// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.ResourceDictionary.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows
{
    /// <summary>x:Key to value; a lookup also searches the merged dictionaries (last merged first).</summary>
    public partial class ResourceDictionary : DependencyObject, IDictionary<object, object>, IDictionary
    {
        readonly Dictionary<object, object> entries = new Dictionary<object, object>();
        List<ResourceDictionary> merged;

        public IList<ResourceDictionary> MergedDictionaries { get { return merged ?? (merged = new List<ResourceDictionary>()); } }

        internal Uri source;

        /// <summary>Where the dictionary was loaded from. Set from code, it loads that XAML into the
        /// dictionary, as the XAML loader does for a Source attribute.</summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                if (value != null) WindowsPhone.Xaml.XamlLoader.LoadDictionary(this, value);
            }
        }

        public object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { entries[key] = value; Adopt(value); }
        }

        FrameworkElement owner;

        /// <summary>The element whose Resources this is: storyboards kept here find their TargetName from it.</summary>
        internal FrameworkElement Owner
        {
            get { return owner; }
            set { owner = value; foreach (var v in entries.Values) Adopt(v); }
        }

        void Adopt(object value)
        {
            var sb = value as System.Windows.Media.Animation.Storyboard;
            if (sb != null && owner != null && sb.Owner == null) sb.Owner = owner;
        }

        public bool TryGetValue(object key, out object value)
        {
            if (entries.TryGetValue(key, out value)) return true;
            if (merged != null)
                for (int i = merged.Count - 1; i >= 0; i--)
                    if (merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public bool Contains(object key) { object v; return TryGetValue(key, out v); }
        public bool ContainsKey(object key) { return Contains(key); }
        public void Add(object key, object value) { entries.Add(key, value); Adopt(value); }
        public bool Remove(object key) { return entries.Remove(key); }
        public void Clear() { entries.Clear(); }
        public int Count { get { return entries.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public ICollection<object> Keys { get { return entries.Keys; } }
        public ICollection<object> Values { get { return entries.Values; } }

        ICollection IDictionary.Keys { get { return entries.Keys; } }
        ICollection IDictionary.Values { get { return entries.Values; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return entries; } }
        void IDictionary.Remove(object key) { entries.Remove(key); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return ((IDictionary)entries).GetEnumerator(); }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)entries).CopyTo(array, index); }
        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> item) { Add(item.Key, item.Value); }
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item) { return entries.Contains(item); }
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] array, int index) { ((ICollection<KeyValuePair<object, object>>)entries).CopyTo(array, index); }
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item) { return entries.Remove(item.Key); }
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() { return entries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return entries.GetEnumerator(); }

        /// <summary>StaticResource lookup: the element's Resources, up the parents, then the application's.</summary>
        internal static object FindResource(DependencyObject start, object key)
        {
            object v;
            for (var el = start as FrameworkElement; el != null; el = el.VisualParent as FrameworkElement)
                if (el.Resources.TryGetValue(key, out v)) return v;
            var app = Application.Current;
            if (app != null && app.Resources.TryGetValue(key, out v)) return v;
            return null;
        }
    }
}
