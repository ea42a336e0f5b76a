// Stand-in for the maker's Axis.UI MVVM library: a command whose delegate takes the command
// parameter.
namespace Axis.UI.Mvvm
{
    using System;

    public partial class RelayCommand
    {
        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
            this.canExecute = _ => true;
        }
    }
}
