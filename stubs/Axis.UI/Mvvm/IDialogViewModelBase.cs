// Stand-in for the maker's Axis.UI MVVM library: a view model shown as a modal dialog.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public interface IDialogViewModelBase : IWindowViewModelBase
    {
        ICommand DialogResultCommand { get; set; }
    }
}
