using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using Common.Mediating;

namespace CameraCompanion.Cameras.CameraSnapshot.Private
{
    /// <summary>
    /// Snapshot and configuration status of one camera. The image is fetched once the camera is configurable and
    /// fetched anew on a ReloadSnapshot for its device; a failed fetch keeps the previous image.
    /// </summary>
    internal class CameraSnapshotViewModel : ViewModelBase, ICameraSnapshotViewModel, IDisposable
    {
        private readonly CameraId cameraId;
        private readonly ICameraService cameraService;
        private readonly ICameraSnapshotService cameraSnapshotService;
        private readonly IDisposable statusSubscription;
        private readonly IDisposable reloadSubscription;

        public CameraSnapshotViewModel(CameraId cameraId, ICameraService cameraService, ICameraSnapshotService cameraSnapshotService,
            IConfigurationStatusService configurationStatusService, IMediator mediator, IDisposer disposer)
        {
            this.cameraId = cameraId;
            this.cameraService = cameraService;
            this.cameraSnapshotService = cameraSnapshotService;

            statusSubscription = configurationStatusService.ConfigurationStatusChanged(cameraId).Subscribe(HandleStatusChanged);
            reloadSubscription = mediator.DataObservable<ReloadSnapshot>()
                .Where(reload => cameraService.TryGetCamera(cameraId)?.Device.Equals(reload.Device) == true)
                .Subscribe(_ => FetchSnapshotAsync(true).FailOnFaulted());
            disposer.DisposeWhenCameraIsRemoved(this, cameraId);
        }

        public ImageSource Snapshot
        {
            get => Get<ImageSource>();
            private set => Set(value);
        }

        public CameraConfigurationStatusNotification ConfigurationStatusNotification
        {
            get => Get<CameraConfigurationStatusNotification>();
            private set => Set(value);
        }

        public async Task FetchSnapshotAsync(bool forceSnapshot)
        {
            var camera = cameraService.TryGetCamera(cameraId);
            if (camera == null)
            {
                return;
            }

            try
            {
                var stream = await cameraSnapshotService.GetSnapshotAsync(camera, CancellationToken.None, forceSnapshot: forceSnapshot);
                var snapshot = new BitmapImage();
                snapshot.BeginInit();
                snapshot.CacheOption = BitmapCacheOption.OnLoad;
                snapshot.StreamSource = stream;
                snapshot.EndInit();
                snapshot.Freeze();
                Snapshot = snapshot;
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to get snapshot for {0}, {1}", camera, e);
            }
            catch (NotSupportedException e)
            {
                Log.Info("Invalid image format {0}", e);
            }
        }

        public void Dispose()
        {
            statusSubscription.Dispose();
            reloadSubscription.Dispose();
        }

        private void HandleStatusChanged(CameraConfigurationStatusNotification notification)
        {
            var hadSnapshot = Snapshot != null;
            ConfigurationStatusNotification = notification;
            if (notification.IsConfigurable && !hadSnapshot)
            {
                FetchSnapshotAsync(false).FailOnFaulted();
            }
        }
    }
}
