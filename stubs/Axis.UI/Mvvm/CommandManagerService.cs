// Stand-in for the maker's Axis.UI MVVM library: hands the re-query request to WPF's CommandManager.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public class CommandManagerService : ICommandManagerService
    {
        public void InvalidateRequerySuggested()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
