// Stand-in for the maker's Axis.UI MVVM library: a command that runs a delegate.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Windows.Input;

    public partial class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action execute)
        {
            this.execute = _ => execute();
            this.canExecute = _ => true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }
}
