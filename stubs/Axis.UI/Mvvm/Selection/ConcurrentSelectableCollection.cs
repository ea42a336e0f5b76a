// Stand-in for the maker's Axis.UI MVVM library: a selectable collection that any thread may change (changes are
// made on the UI thread, as in ConcurrentObservableCollection), with ordered insertion and replacement of items.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class ConcurrentSelectableCollection<T> : SelectableCollection<T>
    {
        public event EventHandler<SelectionStateChangedEventArgs> SelectedItemChanged
        {
            add { SelectionChanged += value; }
            remove { SelectionChanged -= value; }
        }

        /// <summary>
        /// Inserts the item right after the first item (at the end when the collection is empty).
        /// </summary>
        public void InsertAfterFirstItem(T item) => OnUIThread(() => Insert(Count == 0 ? 0 : 1, item));

        /// <summary>
        /// Inserts the item after the last item whose key orders before or equal to its key, keeping a list ordered
        /// by that key in order.
        /// </summary>
        public void AddAfter<TKey>(T item, Func<T, TKey> keySelector)
        {
            OnUIThread(() =>
            {
                var key = keySelector(item);
                var index = 0;
                for (var i = 0; i < Count; i++)
                {
                    if (Comparer<TKey>.Default.Compare(keySelector(this[i]), key) <= 0)
                    {
                        index = i + 1;
                    }
                }

                Insert(index, item);
            });
        }

        public void Replace(T oldItem, T newItem) => OnUIThread(() => this[IndexOf(oldItem)] = newItem);

        protected override void InsertItem(int index, T item) => OnUIThread(() => base.InsertItem(index, item));

        protected override void RemoveItem(int index) => OnUIThread(() => base.RemoveItem(index));

        protected override void SetItem(int index, T item) => OnUIThread(() => base.SetItem(index, item));

        protected override void MoveItem(int oldIndex, int newIndex) => OnUIThread(() => base.MoveItem(oldIndex, newIndex));

        protected override void ClearItems() => OnUIThread(() => base.ClearItems());

        private static void OnUIThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
