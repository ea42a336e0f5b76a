// Stand-in for the maker's Axis.UI MVVM library: whoever shows the dialog sets the command that
// closes it with a result.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public abstract partial class DialogViewModelBase : IDialogViewModelBase
    {
        public ICommand DialogResultCommand { get; set; }
    }
}
