/*
 * Keeps an in-memory, lock-guarded list of stored cameras and exposes add, remove, rename, reorder
 * and update operations on it. Every mutation and read runs under syncRoot. Callers get copies
 * (ReadOnlyCollection over a new list), never the live list. The constructor subscribes to camera
 * collection change notifications, so cameras announced as Removing are dropped from the list
 * through the same RemoveRange path that callers use. Updates swap in a new StoredCamera at the
 * same index rather than changing it in place, so list order is kept.
 */
namespace CameraCompanion.Cameras.Private.NorraRia
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Linq;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.Core.Logging.Private;
    using CameraCompanion.Cameras.CollectionChanges;
    using CameraCompanion.Sites;
    using CameraCompanion.Sites.InternetSites.Models;

    [SingleInstance]
    internal class ConnectCameraListSettingService : ICameraListSettingService
    {
        /// <summary>
        /// Used only in AddRange, to log a warning when an add would go over the per-site camera
        /// limit.
        /// </summary>
        private readonly ICamerasPerSiteLimitService camerasPerSiteLimitService;

        public ConnectCameraListSettingService(ICamerasPerSiteLimitService camerasPerSiteLimitService, ICameraCollectionChangeNotifier cameraCollectionChangeNotifier)
        {
            this.camerasPerSiteLimitService = camerasPerSiteLimitService;
            // Only Removing notifications are handled. The subscription stays alive for the
            // service's lifetime, and RemoveRange takes the lock itself, so it does not matter
            // which thread the notifier pushes on.
            cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(notification => notification.Action == CameraCollectionChangeAction.Removing)
                .Subscribe(notification => this.HandleCamerasRemoved(notification.Cameras));
        }

        /// <summary>
        /// Guarded by syncRoot. List order is the order exposed by Cameras and is replaced as a
        /// whole by ReorderCameras.
        /// </summary>
        private readonly IList<StoredCamera> storedCameras = new List<StoredCamera>();
        private readonly object syncRoot = new object();

        public ReadOnlyCollection<StoredCamera> Cameras
        {
            get
            {
                lock (this.syncRoot)
                {
                    // ToList copies the list inside the lock, so callers can enumerate the result
                    // after the lock is released while other threads keep changing storedCameras.
                    return new ReadOnlyCollection<StoredCamera>(this.storedCameras.ToList());
                }
            }
        }

        public ReadOnlyCollection<StoredCamera> AddRange(IList<StoredCamera> cameras)
        {
            Parameter.RequiresNotNull(cameras);

            IList<StoredCamera> uniqueCameras;

            lock (syncRoot)
            {
                // The count includes cameras that GetUniqueCameras may drop below. For example, 3
                // stored plus 2 incoming gives 5 even if one incoming camera is a duplicate. Going
                // over the limit only logs a warning; the cameras are still added.
                var newLocalCameraCount = storedCameras.Count + cameras.Count;
                if (camerasPerSiteLimitService.CameraLimitExceeded(newLocalCameraCount))
                {
                    Log.Warn(
                        "Number of cameras ({0}) exceeds the application camera limit ({1}).",
                        newLocalCameraCount,
                        camerasPerSiteLimitService.DefaultCameraLimit);
                }

                // Drops incoming cameras whose serial number and video source index already match
                // a stored camera. Only the remaining cameras are added and returned.
                uniqueCameras = GetUniqueCameras(cameras);

                foreach (var camera in uniqueCameras)
                {
                    Log.Info("Adding camera: {0}", camera);
                    // A camera that passes the serial/index check but reuses an existing Id throws
                    // InvalidOperationException. Cameras earlier in the loop are already in the
                    // list by then.
                    ThrowIfCameraExists(camera);

                    this.storedCameras.Add(camera);
                }
            }
            
            // Returns only the cameras actually added, which can be fewer than were passed in.
            return new ReadOnlyCollection<StoredCamera>(uniqueCameras.ToList());
        }

        public bool RemoveCamera(CameraId id)
        {
            // True when at least one stored camera had the id.
            return this.RemoveRange(new[] { id }).Any();
        }

        public ReadOnlyCollection<StoredCamera> RemoveRange(IEnumerable<CameraId> ids)
        {
            Parameter.RequiresNotNull(ids);

            lock (syncRoot)
            {
                // ids is enumerated once per stored camera here and again by Count below, so a
                // lazily evaluated sequence is evaluated several times.
                var removedCameras = storedCameras.Where(c => ids.Contains(c.Id)).ToList();

                // Example: ids {A, B} with only A stored gives removedCameras [A], so the warning
                // is logged and only A is removed and returned.
                if (ids.Count() != removedCameras.Count)
                {
                    Log.Warn("Not all specified ids could be removed.");
                }

                foreach (var cam in removedCameras)
                {
                    this.storedCameras.Remove(cam);
                }

                return new ReadOnlyCollection<StoredCamera>(removedCameras);
            }
        }

        public StoredCamera RenameCamera(StoredCamera camera, string name)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(name);

            Log.Info("Changing name for camera {0} from {1} to {2}.", camera.Id, camera.Name, name);

            lock (syncRoot)
            {
                // Cameras are matched by Id only. The passed instance may be stale, and the stored
                // one is the instance that gets replaced.
                var index = this.storedCameras.IndexOf(c => c.Id == camera.Id);
                if (index < 0)
                {
                    Log.Warn("Could not find camera to rename.");
                    return null;
                }

                var oldCamera = this.storedCameras[index];
                // With returns a new StoredCamera carrying the new name, so snapshots handed out
                // earlier still show the old name.
                this.storedCameras[index] = oldCamera.With(name);

                // The result is the new instance now in the list. Null means the Id was not found.
                return this.storedCameras[index];
            }
        }

        public StoredCamera UpdateCameraLinks(StoredCamera camera, IReadOnlyList<CameraLink> newLinks)
        {
            Log.Info($"Updating camera links for {camera}.");

            lock (syncRoot)
            {
                var index = this.storedCameras.IndexOf(c => c.Id == camera.Id);

                if (index < 0)
                {
                    Log.Warn("Could not find camera to update links.");
                    return null;
                }

                var oldCamera = this.storedCameras[index];
                // Replaces the whole link list with newLinks; existing links are not merged in.
                this.storedCameras[index] = oldCamera.With(cameraLinks: newLinks);

                return this.storedCameras[index];
            }
        }

        public void UpdateHttpsConfiguration(string serialNumber, HttpsConfiguration httpsConfiguration)
        {
            List<CameraId> cameraIds;

            lock (syncRoot)
            {
                // Ids are collected under the lock and then released. Each id is updated
                // afterwards under its own lock, and a camera removed in between is skipped
                // quietly by UpdateCameraHttpsConfiguration.
                cameraIds = this.storedCameras.Where(c => c.SerialNumber == serialNumber).Select(m => m.Id).ToList();
            }

            cameraIds.ForEach(id => this.UpdateCameraHttpsConfiguration(id, httpsConfiguration));
        }

        public void UpdateHttpsConfiguration(StoredCamera camera, HttpsConfiguration httpsConfiguration)
        {
            Log.Info($"Updating HTTPS configuration for {camera}.");

            lock (this.syncRoot)
            {
                var index = this.storedCameras.IndexOf(c => c.Id == camera.Id);

                if (index < 0)
                {
                    Log.Warn("Could not find camera to update https configuration.");
                    return;
                }

                var oldCamera = this.storedCameras[index];
                // Unlike the serial-number overload, this one logs a warning when the camera's Id
                // is not stored.
                this.storedCameras[index] = oldCamera.With(httpsConfiguration: httpsConfiguration);
            }
        }

        public void UpdateCameraAddress(string serialNumber, string address)
        {
            return;
        }

        public void ReorderCameras(IList<StoredCamera> cameras)
        {
            Parameter.RequiresNotNull(cameras);

            Log.Info("Reorder cameras.");

            lock (this.syncRoot)
            {
                // The caller's list becomes the full new content in the given order; cameras left
                // out of it are dropped.
                this.storedCameras.Clear();

                foreach (var camera in cameras)
                {
                    this.storedCameras.Add(camera);
                }
            }
        }

        public bool TryGetCamera(string serialNumber, out StoredCamera camera)
        {
            Parameter.RequiresNotNull(serialNumber);

            // Reads through the Cameras snapshot, so the lock is held only while copying. When
            // several cameras share a serial number, the first one in list order is returned.
            camera = this.Cameras.FirstOrDefault(c => c.SerialNumber == serialNumber);

            return camera != null;
        }

        /// <summary>Avoids adding the same camera serial number and video index combination multiple times.</summary>
        private IList<StoredCamera> GetUniqueCameras(IEnumerable<StoredCamera> cameras)
        {
            // Called inside AddRange's lock, so storedCameras cannot change during the check.
            // Incoming cameras are compared only with stored cameras, not with each other.
            var uniqueCameras = cameras
                .Where(newCamera =>
                    !this.storedCameras.Any(
                        existingCamera => existingCamera.SerialNumber == newCamera.SerialNumber
                                          && existingCamera.VideoSourceIndex == newCamera.VideoSourceIndex))
                .ToList();

            if (uniqueCameras.Count < cameras.Count())
            {
                LogCamerasAlreadyAdded(cameras);
            }

            return uniqueCameras;
        }

        private void ThrowIfCameraExists(StoredCamera camera)
        {
            if (this.storedCameras.Any(cam => cam.Id == camera.Id))
            {
                throw new InvalidOperationException("Camera id already exists.");
            }
        }

        private void LogCamerasAlreadyAdded(IEnumerable<StoredCamera> cameras)
        {
            // Logs each incoming camera that matches a stored camera by serial number and video
            // source index, which are the same ones GetUniqueCameras dropped.
            foreach (var camera in cameras.Where(
                newCamera => this.storedCameras.Any(
                    existingCamera => existingCamera.SerialNumber == newCamera.SerialNumber
                                      && existingCamera.VideoSourceIndex == newCamera.VideoSourceIndex)))
            {
                Log.Info(
                    "Trying to add same camera with. Serial: {0}, Index: {1}, Id: {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    camera.Id);
            }
        }

        private void HandleCamerasRemoved(IEnumerable<Camera> notificationCameras)
        {
            this.RemoveRange(notificationCameras.Select(c => c.Id));
        }

        private void UpdateCameraHttpsConfiguration(CameraId cameraId, HttpsConfiguration httpsConfiguration)
        {
            Log.Info($"Changing HTTPS configuration for camera {cameraId}.");

            lock (this.syncRoot)
            {
                var index = this.storedCameras.IndexOf(c => c.Id == cameraId);

                if (index < 0)
                {
                    return;
                }

                var oldCamera = this.storedCameras[index];
                // Rebuilds the camera field by field, copying every value from oldCamera except
                // the HTTPS configuration.
                this.storedCameras[index] = new StoredCamera(
                    oldCamera.Id,
                    oldCamera.Name,
                    oldCamera.Address,
                    oldCamera.Port,
                    httpsConfiguration,
                    oldCamera.SerialNumber,
                    oldCamera.VideoSourceIndex,
                    oldCamera.CameraLinks);
            }
        }
    }
}
