// Stand-in for the maker's Axis.UI MVVM library: base of every view model.
namespace Axis.UI.Mvvm
{
    public abstract partial class ViewModelBase : IViewModelBase
    {
        public IView View { get; set; }
    }
}
