// Stand-in for the maker's Axis.UI MVVM library: a view model shown as a dialog.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public interface IDialogViewModelBase : IWindowViewModelBase
    {
        ICommand OkCommand { get; }

        ICommand DialogResultCommand { get; }
    }
}
