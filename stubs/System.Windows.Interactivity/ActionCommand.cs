// Stand-in for the Blend SDK's Microsoft.Expression.Interactions ActionCommand (the companion of
// System.Windows.Interactivity): a command that runs an action and can always execute.
namespace Microsoft.Expression.Interactivity.Core
{
    using System;
    using System.Windows.Input;

    public sealed class ActionCommand : ICommand
    {
        private readonly Action action;

        public ActionCommand(Action action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => this.action();
    }
}
