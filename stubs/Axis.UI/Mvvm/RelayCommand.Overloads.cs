// Stand-in for the maker's Axis.UI MVVM library: the other ways a RelayCommand is made.
namespace Axis.UI.Mvvm
{
    using System;

    public partial class RelayCommand
    {
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = _ => execute();
            this.canExecute = _ => canExecute();
        }

        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
            this.canExecute = _ => true;
        }
    }
}
