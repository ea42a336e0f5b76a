// Stand-in for the maker's Axis.UI MVVM library: an item that can be selected and tells when it is.
namespace Axis.UI.Mvvm
{
    using System;

    public interface ISelectable
    {
        event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged;

        bool IsSelected { get; set; }
    }
}
