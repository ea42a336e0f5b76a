// Stand-in for the maker's Axis.UI MVVM library: a command that runs an asynchronous delegate
// and does not wait for it.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public partial class RelayCommandAsync : ICommand
    {
        private readonly Func<object, Task> execute;

        public RelayCommandAsync(Func<Task> execute)
        {
            this.execute = _ => execute();
        }

        public RelayCommandAsync(Func<object, Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => ExecuteAsync(parameter);

        public Task ExecuteAsync(object parameter) => execute(parameter);
    }
}
