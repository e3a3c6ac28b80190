// Stand-in for RMUtility.Collections.ObservableItemCollection<T> (outside library, not available
// here): a collection that reports its items' property changes. Written from its callers in this
// repository.
using System.ComponentModel;

namespace RMUtility.Collections
{
    /// <summary>
    /// Relays the PropertyChanged of every item it holds as ItemPropertyChanged, with the item as
    /// sender. Items are subscribed when they come in and unsubscribed when they leave.
    /// </summary>
    public class ObservableItemCollection<T> : ObservableCollection<T>
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override void InsertItem(int index, T item)
        {
            Attach(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            Detach(this[index]);
            Attach(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                Detach(item);
            }
            base.ClearItems();
        }

        private void Attach(T item)
        {
            INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged += OnItemPropertyChanged;
            }
        }

        private void Detach(T item)
        {
            INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
