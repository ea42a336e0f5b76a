// Stand-in for the maker's Axis.UI MVVM library: a command that runs an asynchronous delegate;
// it cannot run again while a run is in progress, and a failed run is logged.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Axis.Core.Logging;

    public class RelayCommandAsync : IAsyncCommand
    {
        private readonly Func<object, Task> execute;
        private readonly Func<object, bool> canExecute;
        private bool isExecuting;

        public RelayCommandAsync(Func<Task> execute, Func<bool> canExecute = null)
        {
            this.execute = _ => execute();
            this.canExecute = _ => canExecute == null || canExecute();
        }

        public RelayCommandAsync(Func<object, Task> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = parameter => canExecute == null || canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => !isExecuting && canExecute(parameter);

        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter);
            }
            catch (Exception e)
            {
                Log.Error("The command failed: {0}", e);
            }
        }

        public async Task ExecuteAsync(object parameter = null)
        {
            isExecuting = true;
            try
            {
                await execute(parameter);
            }
            finally
            {
                isExecuting = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }
}
