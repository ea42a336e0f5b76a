// Stand-in for the maker's Axis.UI MVVM library: a command whose work can be awaited.
namespace Axis.UI.Mvvm
{
    using System.Threading.Tasks;
    using System.Windows.Input;

    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter = null);
    }
}
