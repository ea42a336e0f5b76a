// Stand-in for the maker's Axis.UI MVVM library: settings of the file dialogs IViewService shows;
// FileName holds the chosen file afterwards.
namespace Axis.UI.Mvvm
{
    public abstract class FileDialogSettings
    {
        public string FileName { get; set; }

        public string InitialDirectory { get; set; }

        public string Filter { get; set; }

        public string DefaultExt { get; set; }

        public string Title { get; set; }
    }

    public class SaveFileDialogSettings : FileDialogSettings
    {
    }

    public class OpenFileDialogSettings : FileDialogSettings
    {
        public bool MultipleSelect { get; set; }

        public string[] FileNames { get; set; }
    }
}
