// Stand-in for the maker's Axis.UI MVVM library: lets view models ask WPF to re-query the
// CanExecute state of every command.
namespace Axis.UI.Mvvm
{
    public interface ICommandManagerService
    {
        void InvalidateRequerySuggested();
    }
}
