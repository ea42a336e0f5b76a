/*
 * Caches, per NVR serial, one recording status for each camera found through the NVR's storage
 * devices or storage volumes. A single camera's status can then be read from the cache. A refresh
 * first asks whether the NVR offers the disk-management API. If it does, the refresh walks the
 * listed storage devices and queries each camera under the fixed disk id HDD_DISK. Otherwise it
 * walks the storage volumes and queries each camera under that volume's storage id. On both paths,
 * cameras are found by the MAC address of the storage entry, and every camera's oldest recording
 * is fetched concurrently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.Cache;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrRecordingStatusCache :
        NvrCacheBase<IEnumerable<CameraRecordingStatus>>,
        INvrRecordingStatusCache
    {
        private readonly IRecordingService recordingService;
        private readonly ICameraService cameraService;
        private readonly INvrStorageService nvrStorageService;
        private readonly IApiService apiService;
        private readonly INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper;

        public NvrRecordingStatusCache(INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> simpleTaskCache,
            INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper,
            IRecordingService recordingService,
            ICameraService cameraService,
            INvrStorageService nvrStorageService,
            IApiService apiService)
            : base(nvrService, deviceSerialLocker, simpleTaskCache)
        {
            this.nvrStorageVolumeClientWrapper = nvrStorageVolumeClientWrapper;
            this.recordingService = recordingService;
            this.cameraService = cameraService;
            this.nvrStorageService = nvrStorageService;
            this.apiService = apiService;
        }

        public async Task<CameraRecordingStatus> TryGetAsync(string nvrSerial, CameraId cameraId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(nvrSerial);
            var statuses = await GetCachedValueAsync(nvrSerial);
            // Returns the first status whose camera id matches, or the type's default when none
            // matches or the cache holds no statuses.
            return statuses.FirstOrDefault(n => n.CameraId == cameraId);
        }

        protected override async Task<IEnumerable<CameraRecordingStatus>> RetrieveCacheValueAsync(Device device,
            CancellationToken ct)
        {
            var diskManagementApiAvailable = await apiService.IsApiAvailableAsync(device, "disk-management", ct)
                .ConfigureAwait(false);

            // The chosen path decides the disk id stored in each status: HDD_DISK on the disk
            // path, or the volume's StorageId on the volume path.
            if (diskManagementApiAvailable)
            {
                return await RetrieveUsingDiskAsync(device, ct);
            }

            return await RetrieveUsingVolumeAsync(device, ct);
        }

        protected override IEnumerable<CameraRecordingStatus> GetDefaultValue()
        {
            // A new empty list is built on each call.
            return new List<CameraRecordingStatus>();
        }

        private async Task<IEnumerable<CameraRecordingStatus>> RetrieveUsingDiskAsync(Device device, CancellationToken ct)
        {
            var tasks = new List<Task<CameraRecordingStatus>>();
            var devices = await nvrStorageService.ListStorageDevicesAsync(device, ct);
            // Each storage device starts one status task per camera matching its MAC address. For
            // example, two devices with two cameras each give four concurrent tasks and four
            // statuses.
            foreach (var d in devices)
            {
                const string diskId = "HDD_DISK";
                var cameras = cameraService.GetCamerasForDevice(d.MacAddress);
                var task = cameras.Select(camera => GetCameraRecordStatusAsync(device, camera, ct, diskId));
                tasks.AddRange(task);
            }

            // WhenAll returns an array in the order the tasks were added, so the cached value is
            // materialized and reading it again does not query the NVR. If any task throws a
            // non-Vapix exception, the whole fetch faults and the base cache falls back.
            return await Task.WhenAll(tasks);
        }

        private async Task<IEnumerable<CameraRecordingStatus>> RetrieveUsingVolumeAsync(Device device, CancellationToken ct)
        {
            var tasks = new List<Task<CameraRecordingStatus>>();
            var storageVolumes = await nvrStorageVolumeClientWrapper.ListStorageVolumesAsync(device, ct);
            foreach (var nvrStorageVolumeInfo in storageVolumes)
            {
                var cameras = cameraService.GetCamerasForDevice(nvrStorageVolumeInfo.MacAddress);
                // Each camera is queried on the storage id of the volume it was found through.
                var task = cameras.Select(camera => GetCameraRecordStatusAsync(device, camera, ct, nvrStorageVolumeInfo.StorageId));
                tasks.AddRange(task);
            }

            return await Task.WhenAll(tasks);
        }

        /// <summary>
        /// A VapixException does not fail the whole refresh. It becomes a status with no recording
        /// and hasStorageError set. Other exceptions propagate and make WhenAll fault.
        /// </summary>
        private async Task<CameraRecordingStatus> GetCameraRecordStatusAsync(Device device, Camera camera, CancellationToken ct, string diskId)
        {
            try
            {
                // The query goes to the NVR device, not the camera, using the camera's video
                // source index and the given disk id.
                var oldestRecording = await recordingService.GetOldestRecordingAsync(device, camera.VideoSourceIndex, diskId, ct);
                return new CameraRecordingStatus(camera.Id, diskId, oldestRecording, hasStorageError: false);
            }
            catch (VapixException)
            {
                return new CameraRecordingStatus(camera.Id, diskId, oldestRecording: null, hasStorageError: true);
            }
        }
    }
}
