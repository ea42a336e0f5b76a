/*
 * Runs every storage installer plugin over the same cameras at once. Each result is written back
 * onto the camera with the same serial and video source index. Cameras whose storage failed are
 * dropped, and quota is then recalculated once on each NVR the input referred to. The NVR list is
 * built from the storage info the cameras had before the plugins replaced it.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.SetupWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
    internal class NvrStorageInstallationService : INvrStorageInstallationService
    {
        private readonly IEnumerable<INvrStorageInstallerPlugin> storageInstallerPlugins;
        private readonly INvrQuotaService nvrQuotaService;

        public NvrStorageInstallationService(IEnumerable<INvrStorageInstallerPlugin> storageInstallerPlugins, INvrQuotaService nvrQuotaService)
        {
            this.storageInstallerPlugins = storageInstallerPlugins;
            this.nvrQuotaService = nvrQuotaService;
        }

        public async Task<List<WizardCamera>> PrepareNvrStorageAndGetUpdatedCamerasAsync(IEnumerable<WizardCamera> cameras, string sitePassword, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));
            Parameter.RequiresNotNullOrWhiteSpace(sitePassword, nameof(sitePassword));
           
            var cameraList = cameras.ToList();
            // A camera counts when its storage is NvrDeviceStorageInfo, or StreamStorageInfo whose
            // disk is not "HDD_DISK". The cast assumes both kinds implement
            // IStorageInformationWithNvrDevice, and Distinct leaves one entry per equal NvrDevice.
            var affectedNvrs = cameras
                .Where(camera =>
                {
                    return camera.StorageInformation is NvrDeviceStorageInfo ||
                           camera.StorageInformation is StreamStorageInfo streamStorageInfo && streamStorageInfo.DiskId != "HDD_DISK";
                })
                .Select(camera => (IStorageInformationWithNvrDevice)camera.StorageInformation)
                .Select(storage => storage.NvrDevice)
                .Distinct()
                .ToList();

            var installResults = await ExecuteInstallationsAsync(cameras, sitePassword, ct);

            foreach (var cameraInstallResult in installResults)
            {
                // Single throws unless exactly one camera matches both serial and video source
                // index, so every install result must map to one input camera.
                cameraList.Single(camera => camera.SerialNumber.Equals(cameraInstallResult.SerialNumber) && camera.VideoSourceIndex == cameraInstallResult.VideoSourceIndex).StorageInformation = cameraInstallResult.StorageInformation;
            }

            var updatedCameras = cameraList.Where(c => !(c.StorageInformation is FailedStorageInfo)).ToList();

            if (affectedNvrs.Any())
            {
                // This selection only feeds the log line below.
                var cameraStorageOnNvr = updatedCameras.Where(camera =>
                {
                    return camera.StorageInformation is NvrDeviceStorageInfo ||
                           camera.StorageInformation is StreamStorageInfo streamStorageInfo && streamStorageInfo.DiskId != "HDD_DISK";
                });

                Log.Info($"Updating quota for NVRs: {string.Join(", ", affectedNvrs.Select(n => n.SerialNumber))}, and for cameras: {string.Join(", ",cameraStorageOnNvr.Select(c => c.SerialNumber))}");
                // Quota updates for different NVRs run concurrently. Each gets the whole surviving
                // list but changes only cameras on its own NVR.
                await Task.WhenAll(affectedNvrs.Select(nvr => UpdateQuotaOnNvrAsync(nvr, updatedCameras, ct)));
            }

            return updatedCameras;
        }

        /// <summary>
        /// A false result, an NvrException and a VapixException all count as failure. On failure,
        /// every camera on this NVR gets FailedStorageInfo.
        /// </summary>
        private async Task UpdateQuotaOnNvrAsync(Device nvrDevice, List<WizardCamera> cameras, CancellationToken ct)
        {
            bool success;
            try
            {
                success = await nvrQuotaService.UpdateQuotaAsync(nvrDevice, ct);    
            }
            catch (Exceptions.NvrException e)
            {
                Log.Warn($"Failed to update NVR storage on {nvrDevice}. {e}.");
                success = false;
            }
            catch (Axis.Vapix.VapixException e)
            {
                Log.Warn($"Failed to update NVR storage on {nvrDevice}. {e}.");
                success = false;
            }

            if (!success)
            {
                var affectedWizardCameras = cameras.Where(c =>
                    c.StorageInformation is IStorageInformationWithNvrDevice storage &&
                    storage.NvrDevice.SerialNumber == nvrDevice.SerialNumber);

                foreach (var camera in affectedWizardCameras)
                {
                    camera.StorageInformation = new FailedStorageInfo("Storage setup failed.");
                }
            } 
        }

        /// <summary>
        /// Each plugin receives the whole camera list and an age of 30. The per-plugin result sets
        /// are flattened into one sequence.
        /// </summary>
        private async Task<IEnumerable<CameraInstallResult>> ExecuteInstallationsAsync(IEnumerable<WizardCamera> cameras, string sitePassword, CancellationToken ct)
        {
            const int defaultAge = 30;
            var result = await Task.WhenAll(storageInstallerPlugins.Select(i => i.InstallAsync(cameras, sitePassword, ct, defaultAge)));
            return result.SelectMany(r => r);
        }
    }
}
