// Stand-in for RMUtility.Collections.ObservableCollection<T> (outside library, not available
// here): the framework collection with range operations. Written from its callers in this
// repository.
using System.Collections.Generic;
using System.Linq;

namespace RMUtility.Collections
{
    /// <summary>
    /// AddRange and RemoveRange raise one ordinary Add or Remove notification per item, which
    /// bound WPF views accept.
    /// </summary>
    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public ObservableCollection()
        {
        }

        public ObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            // The items are taken first, so a sequence that reads this collection stays valid.
            foreach (T item in items.ToList())
            {
                Add(item);
            }
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Remove(item);
            }
        }
    }
}
