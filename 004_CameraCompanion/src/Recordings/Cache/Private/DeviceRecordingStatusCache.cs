/*
 * Caches recording status per device, keyed by device serial number, holding for each camera one
 * status per disk with its oldest recording time. A refresh lists the device's disks, queries
 * every camera and disk pair together and groups the answers by camera. Lookups map a camera to
 * its device serial number and read the cached value. Storage disruption notifications change that
 * cached value in place for each camera of the device, and then set a refresh result.
 */
namespace CameraCompanion.Recordings.Cache.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Disks;

    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Caching;
    using CameraCompanion.Configuration.Caching.Manual;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Storage.Disks;
    using CameraCompanion.Metadata.StorageDisruptionEvent;
    using CameraCompanion.Wrappers.Vapix.Disks;

    [SingleInstance]
    internal class DeviceRecordingStatusCache : ManuallyRefreshedDeviceCachePluginBase<DeviceRecordingStatus>,
                                                IDeviceRecordingStatusCache
    {
        private readonly IRecordingService recordingService;

        private readonly IDiskClientWrapper diskClientWrapper;

        private readonly ICameraService cameraService;

        public DeviceRecordingStatusCache(ICameraService cameraService, CameraCompanion.Common.Service.Cache.ISimpleTaskCache<string> taskCache, IRecordingService recordingService, IDiskClientWrapper diskClientWrapper)
            : base(cameraService, taskCache)
        {
            this.recordingService = recordingService;
            this.diskClientWrapper = diskClientWrapper;
            this.cameraService = cameraService;
        }

        public override RefreshPriority RefreshPriority => RefreshPriority.Normal;

        /// <summary>
        /// Precondition: diskId must not be null or whitespace. An unknown camera never reaches the
        /// cache. Both that case and a cached value with no entry for this camera and disk give the
        /// same fallback status, with no oldest time and the flag true.
        /// </summary>
        public async Task<CameraRecordingStatus> GetDiskRecordStatusAsync(CameraId cameraId, string diskId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId);
            Camera camera;
            if (!this.cameraService.TryGetCamera(cameraId, out camera))
            {
                return new CameraRecordingStatus(cameraId, diskId, null, true);
            }

            // The cache is keyed by the device serial number, so cameras on one device share one
            // cached value.
            var deviceRecordingStatus = await this.GetCachedValueAsync(camera.SerialNumber).ConfigureAwait(false);

            return deviceRecordingStatus.TryGetDiskRecordingInfo(cameraId, diskId) ?? new CameraRecordingStatus(cameraId, diskId, null, true);
        }

        public async Task<DateTime?> GetOldestRecordingAsync(CameraId cameraId, string diskId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId);
            var diskRecordingInfo = await this.GetDiskRecordStatusAsync(cameraId, diskId);
            return diskRecordingInfo.OldestRecording;
        }

        public async Task UpdateAsync(StorageDisruptionNotification storageDisruptionNotification)
        {
            Parameter.RequiresNotNull(storageDisruptionNotification);
            var serialNumber = storageDisruptionNotification.SerialNumber;

            // Every camera of the device gets the notification applied to the one shared cached
            // value, which is changed in place before SetRefreshResultAsync runs.
            var cameras = this.cameraService.GetCamerasForDevice(serialNumber);
            var deviceRecordingStatus = await this.GetCachedValueAsync(serialNumber).ConfigureAwait(false);

            foreach (var camera in cameras)
            {
                deviceRecordingStatus.UpdateDiskRecordingInfo(camera.Id, storageDisruptionNotification);
            }

            await this.SetRefreshResultAsync(serialNumber, false);
        }

        protected override DeviceRecordingStatus GetDefaultValue()
        {
            // Empty camera map with flag false; a successful retrieval builds its value with flag
            // true instead.
            return new DeviceRecordingStatus(new Dictionary<CameraId, List<CameraRecordingStatus>>(), false);
        }

        protected override async Task<DeviceRecordingStatus> RetrieveValueFromDeviceAsync(Device device, CancellationToken ct)
        {
            try
            {
                var disks = await this.diskClientWrapper.ListDisksAsync(device, ct).ConfigureAwait(false);
                // One task per camera and disk pair, all awaited together. A device with 2 cameras
                // and 3 disks starts 6 queries, which the grouping below turns into 2 map entries
                // of 3 statuses each.
                var allDiksRecordInfos = await Task.WhenAll(this.cameraService.GetCamerasForDevice(device).SelectMany(camera => disks.Select(disk => this.GetDiskRecordingInfoAsync(camera, disk, ct))));
                
                var recordingInfo = allDiksRecordInfos.GroupBy(diskRecordInfo => diskRecordInfo.CameraId)
                                                      .ToDictionary(g => g.Key, g => g.ToList());
                
                var deviceInfo = new DeviceRecordingStatus(recordingInfo, true);
                
                return deviceInfo;
            }
            catch (VapixException exception)
            {
                // A VapixException while listing or querying is logged and falls through to return
                // null. A DeviceDiskException returns the empty default value instead.
                Log.Warn($"Unable to get disks for {device}. {exception}.");
            }
            catch (DeviceDiskException)
            {
                Log.Warn($"Unable to get disks for {device} due to storage error. Using default value.");
                return this.GetDefaultValue();
            }

            return null;
        }

        private async Task<CameraRecordingStatus> GetDiskRecordingInfoAsync(Camera camera, Disk disk, CancellationToken ct)
        {
            // An unavailable disk is not queried and gets the fallback status right away.
            if (disk.Status == DiskStatus.Unavailable)
            {
                return new CameraRecordingStatus(camera.Id, disk.Id, null /* we do not know */, true);
            }

            try
            {
                var recordingsOldestTime = await this.recordingService.GetOldestRecordingAsync(camera, disk.Id, ct).ConfigureAwait(false);
                return new CameraRecordingStatus(camera.Id, disk.Id, recordingsOldestTime, false);
            }

            catch (NoContactException e) when (IsCameraDatabaseWriteError(e))
            {
                // Reached only when IsCameraDatabaseWriteError holds. Both caught cases end in the
                // fallback status after the try.
                Log.Warn($"Storage error because of camera database write error on {camera} for {disk.Id}");
            }
            catch (VapixException e)
            {
                Log.Info($"Unable to get oldest recordings on {camera} for {disk.Id}. {e.Message}.");
            }

            return new CameraRecordingStatus(camera.Id, disk.Id, null /* we do not know */, true);
        }

        /// <summary>
        /// True only when the inner exception is a WebException carrying an HttpWebResponse with
        /// status ProtocolError and HTTP 400. For any other NoContactException that catch clause
        /// does not apply.
        /// </summary>
        private static bool IsCameraDatabaseWriteError(NoContactException e)
        {
            if (!(e.InnerException is WebException webException))
            {
                return false;
            }

            if (!(webException.Response is HttpWebResponse webResponse))
            {
                return false;
            }

            return webException.Status == WebExceptionStatus.ProtocolError && webResponse.StatusCode == HttpStatusCode.BadRequest;
        }
    }
}
