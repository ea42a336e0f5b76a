// Stand-in for the maker's Axis.UI browse controls: a folder path with a button that picks a folder.
namespace Axis.UI.Controls.Browse
{
    using System.ComponentModel;
    using System.Windows.Input;

    public interface IFolderBrowserControlViewModel : INotifyPropertyChanged
    {
        string Path { get; set; }

        string BrowserDescription { get; set; }

        ICommand BrowseCommand { get; }
    }
}
