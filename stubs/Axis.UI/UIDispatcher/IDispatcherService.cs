// Stand-in for the maker's Axis.UI library: runs work on the UI thread.
namespace Axis.UI.UIDispatcher
{
    using System;
    using System.Threading.Tasks;

    public interface IDispatcherService
    {
        void BeginDispatchOnUIThread(Action action);

        void DispatchOnUIThread(Action action);

        Task DispatchOnUIThreadAsync(Action action);

        Task<T> DispatchOnUIThreadAsync<T>(Func<T> function);
    }
}
