// Stand-in for the maker's Axis.UI browse controls: Browse shows the folder dialog, starting at the
// path, and takes the chosen folder as the new path.
namespace Axis.UI.Controls.Browse
{
    using System.Windows.Forms;
    using System.Windows.Input;
    using Axis.UI.Mvvm;

    public class FolderBrowserControlViewModel : ViewModelBase, IFolderBrowserControlViewModel
    {
        public FolderBrowserControlViewModel()
        {
            BrowseCommand = new RelayCommand(Browse);
        }

        public string Path
        {
            get => Get<string>();
            set => Set(value);
        }

        public string BrowserDescription
        {
            get => Get<string>();
            set => Set(value);
        }

        public ICommand BrowseCommand { get; }

        private void Browse()
        {
            using (var dialog = new FolderBrowserDialog { Description = BrowserDescription ?? string.Empty, SelectedPath = Path ?? string.Empty })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Path = dialog.SelectedPath;
                }
            }
        }
    }
}
