/*
 * Updates the storage quotas that a removed camera affects when recordings are to be removed.
 * ExecuteAsync first starts a NAS reconfiguration without awaiting it. It then gathers NVR serial
 * numbers from two sources, the NVR share info cached for the camera's serial and the camera's
 * selected stream storage, and updates the quota on each distinct NVR in parallel. It returns true
 * only when every quota update succeeds, which includes the case where there is no NVR at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations.RemoveCameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Extensions;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class StorageQuotaUpdater : IRemoveCameraOperation
    {
        private readonly INvrQuotaService quotaService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly INvrNetworkShareInfoCache nvrNetworkShareInfoCache;
        private readonly IDeviceFactory deviceFactory;
        private readonly INasService nasService;
        private readonly ICameraService cameraService;

        public StorageQuotaUpdater(INvrQuotaService quotaService, 
            ISelectedStorageService selectedStorageService, 
            INvrNetworkShareInfoCache nvrNetworkShareInfoCache, 
            IDeviceFactory deviceFactory, 
            INasService nasService, 
            ICameraService cameraService)
        {
            this.quotaService = quotaService;
            this.selectedStorageService = selectedStorageService;
            this.nvrNetworkShareInfoCache = nvrNetworkShareInfoCache;
            this.deviceFactory = deviceFactory;
            this.nasService = nasService;
            this.cameraService = cameraService;
        }

        public OperationOrder OperationOrder => OperationOrder.UpdateStorageQuota;

        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            return Task.FromResult(options.RemoveRecordings);
        }

        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(options);

            Log.Debug($"Updating quota on camera {camera}.");

            // The task is not awaited, so the NAS reconfiguration runs alongside the quota
            // updates. It is handed to FailOnFaulted, and its outcome does not change the value
            // returned.
            ReconfigureNasAsync(camera, options.NasCredentials, ct).FailOnFaulted();

            var affectedNvrSerials = new List<string>();

            var nvrInfo = await nvrNetworkShareInfoCache.GetNvrInfoByCameraSerialAsync(camera.SerialNumber) as AccessibleDeviceNvrInfo;
            if (nvrInfo != null)
            {
                affectedNvrSerials.Add(nvrInfo.NvrDevice.SerialNumber);
            }

            var streamStorage = await selectedStorageService.GetSelectedStorageAsync(camera.Id) as StreamStorage;
            if (streamStorage != null)
            {
                affectedNvrSerials.Add(streamStorage.NvrSerial);
            }

            // An empty list is only logged: Task.WhenAll over no tasks completes with an empty
            // array, and All over that array is true.
            if (affectedNvrSerials.Any() == false)
            {
                Log.Debug($"No storage found on any NVRs for the camera {camera}.");
            }

            // Distinct stops an NVR found by both lookups from being updated twice. For example,
            // serials [A, A] give one UpdateQuotaAsync call, with a device created from A and the
            // NAS credentials.
            var updateQuotaTasks = affectedNvrSerials.Distinct()
                .Select(s => quotaService.UpdateQuotaAsync(deviceFactory.Create(s, options.NasCredentials), ct));
            
            return (await Task.WhenAll(updateQuotaTasks)).All(succeeded => succeeded);
        }

        private async Task ReconfigureNasAsync(Camera camera, System.Net.NetworkCredential credentials, CancellationToken ct)
        {
            var networkStorage = await selectedStorageService.GetSelectedStorageAsync(camera.Id) as NetworkDeviceStorage;
            var cameraNetworkShare = networkStorage?.Path;

            // Returns without change when the selected storage is not a NetworkDeviceStorage, has
            // a blank path, or is a companion recorder.
            if (string.IsNullOrWhiteSpace(cameraNetworkShare) || networkStorage.IsCompanionRecorder)
            {
                return;
            }

            var cameraNasInfos = GetCameraNasInfos(credentials, cameraNetworkShare);
            if (cameraNasInfos.Any())
            {
                var config = await nasService.BuildNasConfigurationAsync(Convert.ToHost(cameraNetworkShare), credentials, Convert.ToShareName(cameraNetworkShare), cameraNasInfos, ct);
                // ConfigureNasAsync is called only when building the configuration reported Ok;
                // any other result ends the method silently.
                if (config.NasCommunicationResult == NasCommunicationResult.Ok)
                {
                    await nasService.ConfigureNasAsync(config, ct);
                }
            }
        }

        private IEnumerable<CameraNasInfo> GetCameraNasInfos(System.Net.NetworkCredential credentials, string networkSharePath)
        {
            // Builds one entry for every camera the camera service lists. Each entry uses the
            // share name from the given path, an empty address and false as the last argument.
            // ToList materializes the entries once, so Any and the NAS call see the same list.
            return cameraService.Cameras.Select(camera =>
                new CameraNasInfo(camera.SerialNumber, credentials, Convert.ToShareName(networkSharePath), string.Empty, false)).ToList();
        }
    }
}
