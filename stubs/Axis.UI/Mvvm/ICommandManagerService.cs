// Stand-in for the maker's Axis.UI MVVM library: asks the commands to check again whether they can run.
namespace Axis.UI.Mvvm
{
    public interface ICommandManagerService
    {
        void InvalidateRequerySuggested();
    }
}
