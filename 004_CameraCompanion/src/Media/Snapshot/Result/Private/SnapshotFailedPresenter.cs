/*
 * Reports a failed snapshot by showing a warning message box owned by the hosting view model.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using System.Windows;

namespace CameraCompanion.Media.Snapshot.Result.Private
{
    class SnapshotFailedPresenter : ISnapshotResultPresenter
    {
        private readonly IViewService viewService;
        private readonly IViewModelBase host;

        public SnapshotFailedPresenter(IViewService viewService, IViewModelBase host)
        {
            this.viewService = viewService;
            this.host = host;
        }

        public void ShowResult(string snapshotPath)
        {
            // The snapshot path is ignored; the message and title come from the application
            // resources.
            viewService.ShowMessageBox(host, Resources.CameraControl_SnapshotFailed, Resources.CameraControl_SnapshotTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
