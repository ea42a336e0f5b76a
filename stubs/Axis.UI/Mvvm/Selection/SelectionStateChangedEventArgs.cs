// Stand-in for the maker's Axis.UI MVVM library: raised by a collection when the selection of one of its items changed.
namespace Axis.UI.Mvvm
{
    using System;

    public class SelectionStateChangedEventArgs : EventArgs
    {
        public SelectionStateChangedEventArgs(ISelectable selectableItem, SelectionAction action)
        {
            SelectableItem = selectableItem;
            Action = action;
        }

        public ISelectable SelectableItem { get; }

        public SelectionAction Action { get; }
    }
}
