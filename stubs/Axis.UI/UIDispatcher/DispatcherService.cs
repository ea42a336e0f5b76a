// Stand-in for the maker's Axis.UI library: runs work on the dispatcher of the application (the UI
// thread), or of the thread that created the service when there is no application.
namespace Axis.UI.UIDispatcher
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Axis.Core.DependencyInjection;

    [SingleInstance]
    public class DispatcherService : IDispatcherService
    {
        private readonly Dispatcher fallback = Dispatcher.CurrentDispatcher;

        private Dispatcher Dispatcher => Application.Current?.Dispatcher ?? fallback;

        public void BeginDispatchOnUIThread(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }

        public void DispatchOnUIThread(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        public Task DispatchOnUIThreadAsync(Action action)
        {
            return Dispatcher.InvokeAsync(action).Task;
        }

        public Task<T> DispatchOnUIThreadAsync<T>(Func<T> function)
        {
            return Dispatcher.InvokeAsync(function).Task;
        }
    }
}
