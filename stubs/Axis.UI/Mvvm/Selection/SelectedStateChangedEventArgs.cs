// Stand-in for the maker's Axis.UI MVVM library: raised by an item whose selection changed.
namespace Axis.UI.Mvvm
{
    using System;

    public class SelectedStateChangedEventArgs : EventArgs
    {
        public SelectedStateChangedEventArgs(SelectionAction action)
        {
            Action = action;
        }

        public SelectionAction Action { get; }
    }
}
