// Stand-in for the maker's Axis.UI MVVM library: an observable collection whose changes, from any
// thread, are made on the UI thread so bound views may follow them.
namespace Axis.UI.Mvvm.ConcurrentObservableCollection
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;

    public class ConcurrentObservableCollection<T> : ObservableCollection<T>, IConcurrentObservableCollection<T>
    {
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
