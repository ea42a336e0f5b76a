// Stand-in for the maker's Axis.UI MVVM library: the help and close buttons of a dialog show
// unless a dialog hides them.
namespace Axis.UI.Mvvm
{
    using System.Windows;

    public abstract partial class ExtendedDialogViewModelBase : IExtendedDialogViewModelBase
    {
        public virtual Visibility HelpVisibility => Visibility.Visible;

        public virtual Visibility CloseVisibility => Visibility.Visible;
    }
}
