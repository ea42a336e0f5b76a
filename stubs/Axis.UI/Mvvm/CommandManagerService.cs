// Stand-in for the maker's Axis.UI MVVM library: the WPF command manager re-queries the commands
// on the UI thread.
namespace Axis.UI.Mvvm
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    public class CommandManagerService : ICommandManagerService
    {
        public void InvalidateRequerySuggested()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
            }
        }
    }
}
