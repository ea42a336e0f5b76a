// Stand-in for the maker's Axis.UI MVVM library: shows the view of a view model (windows, dialogs,
// message boxes, file dialogs). Owners and hosts are view models; their window is the owner.
namespace Axis.UI.Mvvm
{
    using System.Threading.Tasks;
    using System.Windows;

    public interface IViewService
    {
        void ShowMainWindow<T>(object viewModel) where T : Window;

        bool? ShowDialog<T>(object viewModel) where T : Window;

        bool? ShowDialog<T>(object owner, object viewModel) where T : Window;

        Task ShowAsync<T>(object host, object viewModel) where T : Window;

        MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None);

        MessageBoxResult ShowMessageBox(object owner, string message, string caption, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None);

        bool? ShowSaveFileDialog(object owner, SaveFileDialogSettings settings);

        bool? ShowOpenFileDialog(object owner, OpenFileDialogSettings settings);

        void SetFocus(object viewModel, string elementName);
    }
}
