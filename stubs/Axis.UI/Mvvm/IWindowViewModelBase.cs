// Stand-in for the maker's Axis.UI MVVM library: a view model shown in a window of its own.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public interface IWindowViewModelBase : IViewModelBase
    {
        ICommand CloseCommand { get; set; }
    }
}
