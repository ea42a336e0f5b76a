// Stand-in for the maker's Axis.UI MVVM library: a dialog view model with a help button.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public interface IExtendedDialogViewModelBase : IDialogViewModelBase
    {
        ICommand HelpCommand { get; }
    }
}
