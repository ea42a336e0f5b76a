// Stand-in for the maker's Axis.UI MVVM library: an observable collection that follows the selection of its
// items (those that are ISelectable) and raises SelectionChanged when one of them is selected or deselected.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class SelectableCollection<T> : ObservableCollection<T>
    {
        public SelectableCollection()
        {
        }

        public SelectableCollection(IEnumerable<T> items)
        {
            AddRange(items);
        }

        public event EventHandler<SelectionStateChangedEventArgs> SelectionChanged;

        public IEnumerable<T> SelectedItems => this.Where(item => (item as ISelectable)?.IsSelected == true).ToList();

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Watch(item);
        }

        protected override void SetItem(int index, T item)
        {
            Unwatch(this[index]);
            base.SetItem(index, item);
            Watch(item);
        }

        protected override void RemoveItem(int index)
        {
            Unwatch(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                Unwatch(item);
            }

            base.ClearItems();
        }

        private void Watch(T item)
        {
            if (item is ISelectable selectable)
            {
                selectable.IsSelectedChanged += OnItemSelectedChanged;
            }
        }

        private void Unwatch(T item)
        {
            if (item is ISelectable selectable)
            {
                selectable.IsSelectedChanged -= OnItemSelectedChanged;
            }
        }

        private void OnItemSelectedChanged(object sender, SelectedStateChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, new SelectionStateChangedEventArgs(sender as ISelectable, e.Action));
        }
    }
}
