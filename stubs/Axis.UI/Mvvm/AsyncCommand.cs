// Stand-in for the maker's Axis.UI MVVM library: the asynchronous command under the name its callers
// construct (same behaviour as RelayCommandAsync).
namespace Axis.UI.Mvvm
{
    using System;
    using System.Threading.Tasks;

    public class AsyncCommand : RelayCommandAsync
    {
        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
