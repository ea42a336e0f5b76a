// Stand-in for the maker's Axis.UI MVVM library: a window view model closes its window (with a
// dialog result) through the close action that IViewService sets when it shows the window.
namespace Axis.UI.Mvvm
{
    using System;

    public abstract partial class WindowViewModelBase
    {
        internal Action<bool?> CloseAction { get; set; }

        protected void Close(bool? dialogResult = null)
        {
            CloseAction?.Invoke(dialogResult);
        }
    }
}
