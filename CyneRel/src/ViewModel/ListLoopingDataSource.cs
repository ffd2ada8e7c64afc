using System.Collections.Generic;
using System.Linq;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// Looping selector source over a list: the items are ordered by Comparer (in the given order
    /// when there is none), and the neighbours wrap around at both ends. An item that is not an
    /// instance from Items is found by Comparer.
    /// </summary>
    public class ListLoopingDataSource<T> : LoopingDataSourceBase
    {
        private List<T> sortedItems = new List<T>();
        private IComparer<T> comparer;

        public IEnumerable<T> Items
        {
            get { return sortedItems; }
            set
            {
                sortedItems = value == null ? new List<T>() : value.ToList();
                Sort();
            }
        }

        public IComparer<T> Comparer
        {
            get { return comparer; }
            set
            {
                comparer = value;
                Sort();
            }
        }

        public override object GetNext(object relativeTo)
        {
            int index = IndexOf(relativeTo);
            if (index < 0)
            {
                return null;
            }
            return sortedItems[(index + 1) % sortedItems.Count];
        }

        public override object GetPrevious(object relativeTo)
        {
            int index = IndexOf(relativeTo);
            if (index < 0)
            {
                return null;
            }
            return sortedItems[(index + sortedItems.Count - 1) % sortedItems.Count];
        }

        private void Sort()
        {
            if (comparer != null)
            {
                // A stable sort, so items that compare equal keep their given order.
                sortedItems = sortedItems.OrderBy(x => x, comparer).ToList();
            }
        }

        private int IndexOf(object item)
        {
            if (!(item is T))
            {
                return -1;
            }
            int index = sortedItems.IndexOf((T)item);
            if (index < 0 && comparer != null)
            {
                index = sortedItems.FindIndex(x => comparer.Compare(x, (T)item) == 0);
            }
            return index;
        }
    }
}
