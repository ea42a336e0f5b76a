// Stand-in for the maker's Axis.UI MVVM library: a view model and the view it is connected to.
namespace Axis.UI.Mvvm
{
    public interface IViewModelBase
    {
        IView View { get; set; }
    }
}
