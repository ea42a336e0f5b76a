// Stand-in for the maker's Axis.UI MVVM library: calls a view model gets when its view is loaded
// and unloaded (see ViewLocator).
namespace Axis.UI.Mvvm
{
    using System.Threading.Tasks;

    public abstract partial class ViewModelBase
    {
        public virtual void OnLoaded()
        {
        }

        public virtual Task OnLoadedAsync()
        {
            return Task.CompletedTask;
        }

        public virtual void OnUnloaded()
        {
        }

        public virtual Task OnUnloadedAsync()
        {
            return Task.CompletedTask;
        }
    }
}
