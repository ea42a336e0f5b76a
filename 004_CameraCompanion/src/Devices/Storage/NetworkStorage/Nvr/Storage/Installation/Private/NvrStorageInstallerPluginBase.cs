/*
 * Installs NVR storage for many cameras and reports a result for each camera. The base class keeps
 * only cameras whose storage information is of type T and groups them by NVR device. It then
 * starts one subclass install per NVR, all running at the same time, and merges their results into
 * one sequence. CameraInstallResult pairs a camera's serial number and video source index with the
 * storage information it ended up with. CreateFailedInstallResults gives subclasses ready-made
 * failure entries for a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
    /// <summary>
    /// Identifies a camera by serial number plus video source index, so two video sources of one
    /// device get separate results.
    /// </summary>
    internal class CameraInstallResult
    {
        public CameraInstallResult(WizardCamera wizardCamera, IStorageInformation storageInformation)
        {
            Parameter.RequiresNotNull(wizardCamera);
            Parameter.RequiresNotNull(storageInformation);

            SerialNumber = wizardCamera.SerialNumber;
            VideoSourceIndex = wizardCamera.VideoSourceIndex;
            StorageInformation = storageInformation;
        }

        public string SerialNumber { get; }
        public uint VideoSourceIndex { get; }
        public IStorageInformation StorageInformation { get; }
    }

    internal abstract class NvrStorageInstallerPluginBase<T> : INvrStorageInstallerPlugin where T : IStorageInformationWithNvrDevice
    {
        public async Task<IEnumerable<CameraInstallResult>> InstallAsync(IEnumerable<WizardCamera> cameras, string sitePassword, CancellationToken ct, int maxAge = 30)
        {
            // Cameras whose storage information is not T are dropped here and get no result at
            // all. Each group holds the cameras that point at the same NVR device.
            var camerasGroupedByNvr = cameras
                .Where(camera => camera.StorageInformation is T)
                .GroupBy(camera => ((T)camera.StorageInformation).NvrDevice)
                .ToList();

            var tasks = new List<Task<IEnumerable<CameraInstallResult>>>();
            foreach (var camerasGroup in camerasGroupedByNvr)
            {
                // Every group is started before any of them is awaited, so NVRs are installed in
                // parallel. If any group's task throws, the await below rethrows and the results
                // from the other groups are not returned.
                tasks.Add(InstallStoragePerNvrAsync(camerasGroup, sitePassword, ct, maxAge));
            }

            var results = await Task.WhenAll(tasks);
            return results.SelectMany(c => c);
        }

        protected abstract Task<IEnumerable<CameraInstallResult>> InstallStoragePerNvrAsync(IEnumerable<WizardCamera> camerasToBeInstalledOnThisNvr, string sitePassword, CancellationToken ct, int maxAge = 30);

        /// <summary>
        /// Uses the same filter by T as InstallAsync, so it yields one failure entry, with a fixed
        /// message, for each camera InstallAsync would have handed to a subclass.
        /// </summary>
        internal static IEnumerable<CameraInstallResult> CreateFailedInstallResults(IEnumerable<WizardCamera> cameras)
        {
            Parameter.RequiresNotNull(cameras);
            var failedInstalls = new List<CameraInstallResult>();
            foreach (var camera in cameras.Where(camera => camera.StorageInformation is T))
            {
                failedInstalls.Add(new CameraInstallResult(camera, new FailedStorageInfo("Storage setup failed.")));
            }

            return failedInstalls;
        }
    }
}
