// Stand-in for the maker's Axis.UI MVVM library: a dialog view model with help and close buttons.
namespace Axis.UI.Mvvm
{
    using System.Windows;
    using System.Windows.Input;

    public interface IExtendedDialogViewModelBase : IDialogViewModelBase
    {
        ICommand HelpCommand { get; }

        Visibility HelpVisibility { get; }

        Visibility CloseVisibility { get; }
    }
}
