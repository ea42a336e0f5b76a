/*
 * Renames stored cameras and reports renames to observers. A rename updates the camera list
 * settings, publishes an update for the composed camera, and starts a site sync that increments
 * the local site. Separately, the constructor listens to camera collection changes. For every
 * Updated notification from any source, it emits each contained camera's id on CameraRenamed, so
 * that stream fires for any update, not only renames made here.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Cameras.Private
{
    [SingleInstance]
    internal class CameraRenamer : ICameraRenamer, IDisposable
    {
        private readonly ICameraCollectionChangePublisher cameraCollectionChangePublisher;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ICameraListComposer cameraListComposer;
        private readonly IInternetSiteSyncService internetSiteSyncService;

        public CameraRenamer(
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            ICameraCollectionChangePublisher cameraCollectionChangePublisher,
            ICameraListSettingService cameraListSettingService,
            ICameraListComposer cameraListComposer,
            IInternetSiteSyncService internetSiteSyncService)
        {
            this.cameraCollectionChangePublisher = cameraCollectionChangePublisher;
            this.cameraListSettingService = cameraListSettingService;
            this.cameraListComposer = cameraListComposer;
            this.internetSiteSyncService = internetSiteSyncService;

            // Only Updated actions pass the filter, so other collection change actions never reach
            // CameraRenamed.
            cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(notification => notification.Action == CameraCollectionChangeAction.Updated)
                .Subscribe(notification =>
                {
                    NotifyCamerasRenamed(notification.Cameras);
                });
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this subject already exists when
        /// the subscription above first calls NotifyCamerasRenamed.
        /// </summary>
        private readonly System.Reactive.Subjects.Subject<CameraId> cameraIdSubject = new System.Reactive.Subjects.Subject<CameraId>();

        public IObservable<CameraId> CameraRenamed => this.cameraIdSubject;

        public void RenameCamera(CameraId cameraId, string newName)
        {
            // The camera is looked up by id in the stored list. An unknown id logs a warning and
            // returns without publishing or syncing.
            var storedCamera = this.cameraListSettingService.Cameras.FirstOrDefault(camera => camera.Id == cameraId);
            if (storedCamera == null)
            {
                Log.Warn("Rename to {0} of camera failed for {1}", newName, cameraId);
                return;
            }

            var newCamera = this.cameraListSettingService.RenameCamera(storedCamera, newName);
            // A null result means the rename did not take effect. The original stored camera is
            // published instead, so listeners still get an update carrying the unchanged name.
            if (newCamera != null)
            {
                this.cameraCollectionChangePublisher.NotifyUpdated(new[] { this.cameraListComposer.ComposeCamera(newCamera) });
            }
            else
            {
                Log.Warn("Rename to {0} of camera failed for {1}", newName, storedCamera);
                this.cameraCollectionChangePublisher.NotifyUpdated(new[] { this.cameraListComposer.ComposeCamera(storedCamera) });
            }


            // The sync task is not awaited, so this method returns before synchronization
            // finishes. The sync starts whether the rename succeeded or failed.
            SynchronizeCurrentSiteAsync().FailOnFaulted();
        }

        public void Dispose()
        {
            this.cameraIdSubject.Dispose();
        }

        private void NotifyCamerasRenamed(System.Collections.Generic.IEnumerable<Camera> cameras)
        {
            // This runs once per Updated notification and emits one id per camera, so an empty
            // camera list emits nothing.
            foreach (var camera in cameras)
            {
                this.cameraIdSubject.OnNext(camera.Id);
            }
        }

        private async Task SynchronizeCurrentSiteAsync()
        {
            // This always increments the local site and passes no cancellation token.
            await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(true, System.Threading.CancellationToken.None);
        }
    }
}
