/*
 * Exposes a camera's snapshot image and configuration status for binding. FetchSnapshotAsync
 * reloads the snapshot, and its flag forces a new one.
 */
using System.Threading.Tasks;
using System.Windows.Media;
using CameraCompanion.Cameras.Status;
using Axis.UI.Mvvm;

namespace CameraCompanion.Cameras.CameraSnapshot
{
    public interface ICameraSnapshotViewModel : IViewModelBase
    {
        ImageSource Snapshot { get; }
        CameraConfigurationStatusNotification ConfigurationStatusNotification { get; }
        Task FetchSnapshotAsync(bool forceSnapshot);
    }
}
