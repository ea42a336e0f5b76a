// Stand-in for the maker's Axis.UI MVVM library: base of window view models; whoever shows the
// window sets the command that closes it.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public abstract partial class WindowViewModelBase : ViewModelBase, IWindowViewModelBase
    {
        public ICommand CloseCommand { get; set; }
    }
}
