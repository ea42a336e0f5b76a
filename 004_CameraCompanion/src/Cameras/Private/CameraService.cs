/*
 * Answers camera and device lookups from the stored camera list and changes that list while
 * publishing collection change notifications. Each read checks siteSession.IsLoggedIn first and
 * yields an empty collection or null when logged out. Otherwise it filters the raw stored entries
 * and calls the list composer to build Camera objects on that call. Adds and removals go to
 * cameraListSettingService, with Adding/Added or Removing notifications to the publisher. Those
 * notifications are skipped when logged out or when the affected list is empty. Devices are
 * derived from cameras, so a device can be found only while at least one of its cameras is stored.
 */
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Devices;
using CameraCompanion.Sites;
using CameraCompanion.Settings;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Common.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CameraCompanion.Cameras.Private
{
    [SingleInstance]
    internal class CameraService : ICameraService
    {
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ICameraListComposer cameraListComposer;
        private readonly IEnumerable<ICameraSettingHandler> cameraSettingHandlers;
        private readonly ISiteSession siteSession;
        private readonly ICameraCollectionChangePublisher cameraCollectionChangePublisher;
        public CameraService(ICameraListSettingService cameraListSettingService, ICameraListComposer cameraListComposer, IEnumerable<ICameraSettingHandler> cameraSettingHandlers, ISiteSession siteSession, ICameraCollectionChangePublisher cameraCollectionChangePublisher)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.cameraListComposer = cameraListComposer;
            this.cameraSettingHandlers = cameraSettingHandlers;
            this.siteSession = siteSession;
            this.cameraCollectionChangePublisher = cameraCollectionChangePublisher;
        }

        /// <summary>
        /// The list is composed again on every access rather than cached.
        /// </summary>
        public IReadOnlyCollection<Camera> Cameras
            => siteSession.IsLoggedIn ? new ReadOnlyCollection<Camera>(cameraListComposer.ComposeCameraList(cameraListSettingService.Cameras)) : GetEmptyList();

        /// <summary>
        /// Distinct relies on Device equality: cameras of one device collapse to a single entry
        /// only if their Device objects compare equal.
        /// </summary>
        public IReadOnlyCollection<Device> Devices
            => Cameras.Select(camera => camera.Device).Distinct().ToReadOnlyList();

        /// <summary>
        /// The raw entries are filtered by serial number before composing, so only that device's
        /// cameras are composed.
        /// </summary>
        public IReadOnlyCollection<Camera> GetCamerasForDevice(string deviceSerialNumber)
            => siteSession.IsLoggedIn
                ? new ReadOnlyCollection<Camera>(cameraListComposer.ComposeCameraList(cameraListSettingService.Cameras.Where(camera => camera.SerialNumber == deviceSerialNumber)))
                : GetEmptyList();

        public IReadOnlyCollection<Camera> GetCamerasForDevice(Device device)
            => GetCamerasForDevice(device.SerialNumber);

        /// <summary>
        /// Returns every camera that shares the resolved camera's serial number, that camera
        /// included; an unknown id or being logged out gives an empty list.
        /// </summary>
        public IReadOnlyCollection<Camera> GetCamerasForDevice(CameraId cameraId)
        {
            var camera = TryGetCamera(cameraId);
            return camera != null
                ? GetCamerasForDevice(camera.SerialNumber)
                : GetEmptyList();
        }

        /// <summary>
        /// SingleOrDefault gives null when nothing matches and throws InvalidOperationException if
        /// two stored entries share the id.
        /// </summary>
        public Camera TryGetCamera(CameraId id)
        {
            return siteSession.IsLoggedIn
                ? cameraListSettingService.Cameras
                .Where(camera => camera.Id == id)
                .Select(rawCamera => cameraListComposer.ComposeCamera(rawCamera))
                .SingleOrDefault()
                : null;
        }

        /// <summary>
        /// Matches on serial number and video source index together; two stored entries with the
        /// same pair make SingleOrDefault throw.
        /// </summary>
        public Camera TryGetCamera(string deviceSerialNumber, uint videoSourceIndex)
        {
            return siteSession.IsLoggedIn
                ? cameraListSettingService.Cameras
                .Where(camera => camera.SerialNumber == deviceSerialNumber && camera.VideoSourceIndex == videoSourceIndex)
                .Select(rawCamera => cameraListComposer.ComposeCamera(rawCamera))
                .SingleOrDefault()
                : null;
        }


        public bool TryGetCamera(CameraId id, out Camera camera)
        {
            camera = TryGetCamera(id);
            return camera != null;
        }

        /// <summary>
        /// The device comes from the first stored camera with that serial number; it is null when
        /// none is stored or when logged out.
        /// </summary>
        public Device TryGetDevice(string serialNumber)
            => GetCamerasForDevice(serialNumber).FirstOrDefault()?.Device;

        public bool TryGetDevice(string serialNumber, out Device device)
        {
            device = TryGetDevice(serialNumber);
            return device != null;
        }

        public bool TryGetDevice(CameraId cameraId, out Device device)
        {
            if (TryGetCamera(cameraId, out var camera))
            {
                device = camera.Device;
                return true;
            }

            device = null;
            return false;
        }

        /// <summary>
        /// Composing before storing lets the Adding notification carry the cameras before they are
        /// in the list and the Added notification after. camerasToAdd is enumerated twice, by the
        /// composer and by ToList.
        /// </summary>
        public void AddRange(IEnumerable<StoredCamera> camerasToAdd)
        {
            var cameras = cameraListComposer.ComposeCameraList(camerasToAdd);
            Log.Info($"Adding cameras {string.Join(",", cameras)}");
            NotifyAdding(cameras);
            cameraListSettingService.AddRange(camerasToAdd.ToList());
            NotifyAdded(cameras);
        }

        /// <summary>
        /// Goes through RemoveRange, so the setting handlers clean up before the stored entry is
        /// removed.
        /// </summary>
        public void Remove(CameraId id)
        {
            RemoveRange(id);
        }

        /// <summary>
        /// The password is set on a Camera composed for this call and published as updated; the
        /// list service is not called here.
        /// </summary>
        public void NotifyPasswordChanged(CameraId id, string newPassword)
        {
            var camera = TryGetCamera(id);
            if (camera != null)
            {
                camera.Credentials.Password = newPassword;
                NotifyUpdated(new List<Camera> { camera });
            }
            else
            {
                Log.Info("Camera with id {0} not found.", id);
            }
        }

        /// <summary>
        /// The decomposed entries are produced as tasks and all awaited before the stored order is
        /// replaced; Reordered carries the caller's Camera objects.
        /// </summary>
        public async System.Threading.Tasks.Task ReorderCamerasAsync(IEnumerable<Camera> cameras)
        {
            var rawCameras = await System.Threading.Tasks.Task.WhenAll(cameraListComposer.DecomposeCameraList(cameras));
            cameraListSettingService.ReorderCameras(rawCameras);
            NotifyReordered(cameras);
        }

        /// <summary>
        /// Handlers clean up their per-camera settings first. The raw entries returned as removed
        /// are then composed for the Removing notification, which is published after they are gone
        /// from the list.
        /// </summary>
        private void RemoveRange(params CameraId[] ids)
        {
            Log.Info("Removing {0} cameras", ids.Length);
            foreach (var cameraSettingHandler in cameraSettingHandlers)
            {
                cameraSettingHandler.Cleanup(ids);
            }

            var removedCameras = cameraListSettingService.RemoveRange(ids);
            NotifyRemoving(cameraListComposer.ComposeCameraList(removedCameras));
        }

        private static ReadOnlyCollection<Camera> GetEmptyList()
            => new ReadOnlyCollection<Camera>(new List<Camera>());
        /// <summary>
        /// Each Notify helper publishes only when logged in and the given list is non-empty.
        /// </summary>
        private void NotifyAdding(IList<Camera> cameras)
        {
            if (siteSession.IsLoggedIn && cameras.Any())
            {
                cameraCollectionChangePublisher.NotifyAdding(cameras);
            }
        }
        private void NotifyAdded(IList<Camera> cameras)
        {
            if (siteSession.IsLoggedIn && cameras.Any())
            {
                cameraCollectionChangePublisher.NotifyAdded(cameras);
            }
        }
        private void NotifyRemoving(IList<Camera> cameras)
        {
            if (siteSession.IsLoggedIn && cameras.Any())
            {
                cameraCollectionChangePublisher.NotifyRemoving(cameras);
            }
        }
        private void NotifyReordered(IEnumerable<Camera> cameras)
        {
            if (siteSession.IsLoggedIn && cameras.Any())
            {
                cameraCollectionChangePublisher.NotifyReordered(cameras);
            }
        }
        private void NotifyUpdated(IList<Camera> cameras)
        {
            if (siteSession.IsLoggedIn && cameras.Any())
            {
                cameraCollectionChangePublisher.NotifyUpdated(cameras);
            }
        }
    }
}
