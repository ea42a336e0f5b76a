// Stand-in for the maker's Axis.UI MVVM library: shows real WPF windows for view models. The view
// is created, its data context set to the view model, and OnLoaded of the view model called when
// it loads; the owner is the window that shows the owner view model (else the main window).
namespace Axis.UI.Mvvm
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using Microsoft.Win32;
    using Axis.Core.DependencyInjection;

    [SingleInstance]
    public class ViewService : IViewService
    {
        public void ShowMainWindow<T>(object viewModel) where T : Window
        {
            var window = CreateWindow<T>(viewModel);
            Application.Current.MainWindow = window;
            window.Show();
        }

        public bool? ShowDialog<T>(object viewModel) where T : Window
        {
            return ShowDialog<T>(null, viewModel);
        }

        public bool? ShowDialog<T>(object owner, object viewModel) where T : Window
        {
            var window = CreateWindow<T>(viewModel, true);
            window.Owner = FindWindow(owner);
            return window.ShowDialog();
        }

        public Task ShowAsync<T>(object host, object viewModel) where T : Window
        {
            var closed = new TaskCompletionSource<bool>();
            var window = CreateWindow<T>(viewModel);
            window.Owner = FindWindow(host);
            window.Closed += (sender, e) => closed.TrySetResult(true);
            window.Show();
            return closed.Task;
        }

        public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return ShowMessageBox(null, message, caption, button, icon, defaultResult);
        }

        public MessageBoxResult ShowMessageBox(object owner, string message, string caption, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var window = FindWindow(owner);
            return window == null
                ? MessageBox.Show(message, caption, button, icon, defaultResult)
                : MessageBox.Show(window, message, caption, button, icon, defaultResult);
        }

        public bool? ShowSaveFileDialog(object owner, SaveFileDialogSettings settings)
        {
            return ShowFileDialog(owner, new SaveFileDialog(), settings);
        }

        public bool? ShowOpenFileDialog(object owner, OpenFileDialogSettings settings)
        {
            var dialog = new OpenFileDialog { Multiselect = settings.MultipleSelect };
            var result = ShowFileDialog(owner, dialog, settings);
            settings.FileNames = dialog.FileNames;
            return result;
        }

        public void SetFocus(object viewModel, string elementName)
        {
            var window = FindWindow(viewModel);
            if (window != null && LogicalTreeHelper.FindLogicalNode(window, elementName) is UIElement element)
            {
                element.Focus();
            }
        }

        private static T CreateWindow<T>(object viewModel, bool isDialog = false) where T : Window
        {
            var window = (T)Activator.CreateInstance(typeof(T), true);
            window.DataContext = viewModel;
            window.Loaded += (sender, e) => ViewLocator.NotifyLoaded(viewModel);
            window.Closed += (sender, e) => ViewLocator.NotifyUnloaded(viewModel);
            if (viewModel is WindowViewModelBase windowViewModel)
            {
                windowViewModel.CloseAction = result =>
                {
                    if (isDialog && result.HasValue)
                    {
                        window.DialogResult = result;
                    }

                    window.Close();
                };
                windowViewModel.CloseCommand = windowViewModel.CloseCommand ?? new RelayCommand(() => window.Close());
            }

            return window;
        }

        private static bool? ShowFileDialog(object owner, FileDialog dialog, FileDialogSettings settings)
        {
            dialog.FileName = settings.FileName ?? string.Empty;
            dialog.InitialDirectory = settings.InitialDirectory ?? string.Empty;
            dialog.Filter = settings.Filter ?? string.Empty;
            dialog.DefaultExt = settings.DefaultExt ?? string.Empty;
            dialog.Title = settings.Title ?? string.Empty;
            var result = dialog.ShowDialog(FindWindow(owner));
            if (result == true)
            {
                settings.FileName = dialog.FileName;
            }

            return result;
        }

        /// <summary>
        /// The window whose data context is the view model, else the window holding an element
        /// that has it (a page of the main window), else the main window.
        /// </summary>
        private static Window FindWindow(object viewModel)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            var windows = application.Windows.Cast<Window>().ToList();
            return windows.FirstOrDefault(w => viewModel != null && ReferenceEquals(w.DataContext, viewModel)) ??
                   windows.FirstOrDefault(w => viewModel != null && HasDataContext(w, viewModel)) ??
                   (application.MainWindow != null && application.MainWindow.IsLoaded ? application.MainWindow : null);
        }

        private static bool HasDataContext(DependencyObject element, object viewModel)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
            {
                if ((child is FrameworkElement fe && ReferenceEquals(fe.DataContext, viewModel)) || HasDataContext(child, viewModel))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
