/*
 * Declares the view model that exposes the import site command.
 */
using Axis.UI.Mvvm;
using System.Windows.Input;

namespace CameraCompanion.Sites.Import {
    internal interface IImportSiteControlViewModel : IViewModelBase {
        ICommand ImportSiteCommand { get; }
    }
}
