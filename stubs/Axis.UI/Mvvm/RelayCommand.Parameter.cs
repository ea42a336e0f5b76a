// Stand-in for the maker's Axis.UI MVVM library: a RelayCommand whose delegates take the command parameter.
namespace Axis.UI.Mvvm
{
    using System;

    public partial class RelayCommand
    {
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }
    }
}
