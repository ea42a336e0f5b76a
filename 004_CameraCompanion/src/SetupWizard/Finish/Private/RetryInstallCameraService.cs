/*
 * Restores cameras to factory defaults and then reinstalls the ones whose restore succeeded,
 * reporting per-device progress through a callback keyed by serial number. Cameras are grouped by
 * serial so each physical device is restored once, and all devices in the batch are handled
 * concurrently. Each restore tries up to three credential sets in turn. A device that fails the
 * restore gets one result per camera with the mapped failure status. The rest are given the
 * default credentials, have HTTPS configured and are passed to the install service, and the
 * returned sequence lists restore failures before install results.
 */
namespace CameraCompanion.SetupWizard.Finish.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.AddCameras;
    using CameraCompanion.Common;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Restore;
    using CameraCompanion.SetupWizard.Https;
    using CameraCompanion.SetupWizard.InstallCameras;
    using CameraCompanion.Sites.Access.Password;
    using global::Common;
    using global::Common.Extensions;

    internal class RetryInstallCameraService : IRetryInstallCameraService
    {
        private readonly IFactoryDefaultService factoryDefaultService;
        private readonly IWizardHttpsConfigurationService wizardHttpsConfigurationService;
        private readonly IInstallService installService;
        private readonly IAdminUserNameSetting adminUserNameSetting;

        public RetryInstallCameraService(
            IFactoryDefaultService factoryDefaultService,
            IWizardHttpsConfigurationService wizardHttpsConfigurationService,
            IInstallService installService,
            IAdminUserNameSetting adminUserNameSetting)
        {
            this.factoryDefaultService = factoryDefaultService;
            this.wizardHttpsConfigurationService = wizardHttpsConfigurationService;
            this.installService = installService;
            this.adminUserNameSetting = adminUserNameSetting;
        }

        /// <summary>
        /// Requires a non-blank password and at least one camera. The password is used both as a
        /// fallback credential for the restore and for installation.
        /// </summary>
        public async Task<IEnumerable<CameraInstallResult>> FactoryDefaultAndRetryInstallationAsync(
            IReadOnlyList<WizardCamera> cameras,
            string password,
            Action<string, CameraInstallStatus> reportDeviceProgress,
            CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(password);
            Parameter.Requires(cameras.Any());
            // Cameras sharing one serial number are treated as a single device, so that device is
            // restored only once and its outcome applies to all of its cameras.
            var camerasBySerial = cameras.GroupBy(w => w.SerialNumber);
            var factoryDefaultResults = await FactoryDefaultCamerasAsync(camerasBySerial, reportDeviceProgress, password, ct);
            // Lazily flattens the successful groups back into their individual cameras. It is
            // evaluated again by Any and by installation.
            var successfulFactoryDefaultCameras = factoryDefaultResults.Where(r => r.Value == FactoryDefaultResult.Successful).SelectMany(c => c.WizardCameras);
            var retryInstallFailures = GetFailedFactoryDefaultResults(factoryDefaultResults);

            // With no successful restore there is nothing to install, so only the failure results
            // are returned.
            if (!successfulFactoryDefaultCameras.Any())
                return retryInstallFailures;

            var installResults = await InstallCamerasAsync(successfulFactoryDefaultCameras, password, reportDeviceProgress, ct);

            return retryInstallFailures.Concat(installResults).ToReadOnlyList();
        }

        private async Task<DeviceFactoryDefaultResult[]> FactoryDefaultCamerasAsync(
            IEnumerable<IGrouping<string, WizardCamera>> camerasBySerial,
            Action<string, CameraInstallStatus> reportDeviceProgress,
            string password,
            CancellationToken ct)
        {
            // Every device is restored concurrently. Each one reports Restoring first, then the
            // status mapped from its outcome, for example WaitingToInstall on success.
            return await Task.WhenAll(camerasBySerial.Select(async device =>
            {
                reportDeviceProgress(device.Key, CameraInstallStatus.Restoring);
                var deviceResult = await FactoryDefaultAsync(device, password, ct);
                // The first camera's serial equals the group key, since the group was formed by
                // serial number.
                reportDeviceProgress(deviceResult.WizardCameras.First().SerialNumber, ConvertResultToStatus(deviceResult.Value));
                return deviceResult;
            }));
        }

        private static IEnumerable<CameraInstallResult> GetFailedFactoryDefaultResults(DeviceFactoryDefaultResult[] factoryDefaultResults)
        {
            List<CameraInstallResult> factoryDefaultDeviceResults = new List<CameraInstallResult>();
            foreach (DeviceFactoryDefaultResult failedDeviceResult in factoryDefaultResults.Where(r => r.Value != FactoryDefaultResult.Successful))
            {
                // Every camera in a failed group gets its own result carrying the same mapped
                // status.
                var deviceResult = failedDeviceResult.WizardCameras.Select(w => new CameraInstallResult(w.ToInstallCamera(), ConvertResultToStatus(failedDeviceResult.Value)));
                factoryDefaultDeviceResults.AddRange(deviceResult);
            }
            return factoryDefaultDeviceResults;
        }

        private async Task<IEnumerable<CameraInstallResult>> InstallCamerasAsync(IEnumerable<WizardCamera> cameras, string password, Action<string, CameraInstallStatus> reportDeviceProgress, CancellationToken ct)
        {
            // Progress is keyed by serial, so Installing is reported once per device even when it
            // has several cameras.
            foreach (WizardCamera camera in cameras.DistinctBy(c => c.SerialNumber))
            {
                reportDeviceProgress(camera.SerialNumber, CameraInstallStatus.Installing);
            }

            // The cameras are switched to the default credentials before HTTPS configuration and
            // installation. ToList fixes the projection, so both calls see the same instances.
            cameras = cameras.Select(c => c.With(GetDefaultCredentials())).ToList();
            await wizardHttpsConfigurationService.ConfigureHttpsAndUpdateCacheAsync(cameras);

            // All four progress callbacks passed to the install service are empty, so no further
            // per-device progress comes from here after Installing. The service's results are
            // returned as they are.
            return await installService.InstallDevicesAsync(
                cameras.ToReadOnlyList(),
                password,
                (arg1, arg2) => { },
                (arg1, arg2) => { },
                obj => { },
                (arg1, arg2) => { },
                ct);
        }

        private static NetworkCredential GetDefaultCredentials()
        {
            return new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword);
        }

        /// <summary>
        /// Maps a restore outcome to the status shown to the user. A successful restore means the
        /// camera is now waiting to be installed, and any unlisted value becomes UnknownError.
        /// </summary>
        private static CameraInstallStatus ConvertResultToStatus(FactoryDefaultResult factoryDefaultResult)
        {
            switch (factoryDefaultResult)
            {
                case FactoryDefaultResult.InvalidCredentials: return CameraInstallStatus.InvalidCredentials;
                case FactoryDefaultResult.NoContact: return CameraInstallStatus.NoContact;
                case FactoryDefaultResult.FactoryDefaultError: return CameraInstallStatus.FactoryDefaultError;
                case FactoryDefaultResult.Successful: return CameraInstallStatus.WaitingToInstall;
                default: return CameraInstallStatus.UnknownError;
            }
        }

        /// <summary>
        /// Tries the camera's stored credentials, then the default credentials, then the configured
        /// admin user name with the supplied password, stopping at the first outcome other than
        /// InvalidCredentials. For example, if the stored credentials are rejected and the second
        /// attempt gets no contact, the result is NoContact and the third set is never tried.
        /// InvalidCredentials is returned only when all three sets are rejected.
        /// </summary>
        private async Task<DeviceFactoryDefaultResult> FactoryDefaultAsync(IEnumerable<WizardCamera> wizardCameras, string password, CancellationToken ct)
        {
            var firstWizardCamera = wizardCameras.First();
            List<WizardCamera> camerasToFactoryDefault = new List<WizardCamera>
            {
                firstWizardCamera,
                firstWizardCamera.With(GetDefaultCredentials()),
                firstWizardCamera.With(new NetworkCredential(adminUserNameSetting.Value, password))
            };

            foreach (var camera in camerasToFactoryDefault)
            {
                var result = await FactoryDefaultAsync(camera, ct);
                if (result != FactoryDefaultResult.InvalidCredentials)
                    return new DeviceFactoryDefaultResult(wizardCameras, result);
            }

            return new DeviceFactoryDefaultResult(wizardCameras, FactoryDefaultResult.InvalidCredentials);
        }

        /// <summary>
        /// Converts the device exceptions into outcomes. A user-setup-required exception is
        /// excluded from the generic case and propagates, as do exception types not caught here.
        /// Either faults the whole concurrent restore.
        /// </summary>
        private async Task<FactoryDefaultResult> FactoryDefaultAsync(WizardCamera camera, CancellationToken ct)
        {
            try
            {
                await factoryDefaultService.FactoryDefaultAsync(camera.ToDevice(), camera.ProductType, ct);
                Log.Info($"Successfully restored {camera} to factory default settings.");
                return FactoryDefaultResult.Successful;
            }
            catch (Axis.Vapix.InvalidCredentialsException ex)
            {
                Log.Warn($"Invalid credentials while trying to default {camera}. {ex}");
                return FactoryDefaultResult.InvalidCredentials;
            }
            catch (Axis.Vapix.NoContactException ex)
            {
                Log.Warn($"No contact while trying to default {camera}. {ex}");
                return FactoryDefaultResult.NoContact;
            }
            catch (Axis.Vapix.VapixException ex) when (!(ex is Axis.Vapix.UserSetupRequiredException))
            {
                Log.Warn($"Error while trying to default {camera}. {ex}");
                return FactoryDefaultResult.FactoryDefaultError;
            }
        }

        /// <summary>
        /// Pairs the cameras that share one serial number with the restore outcome for that device.
        /// </summary>
        private class DeviceFactoryDefaultResult
        {
            public DeviceFactoryDefaultResult(IEnumerable<WizardCamera> wizardCameras, FactoryDefaultResult value)
            {
                WizardCameras = wizardCameras;
                Value = value;
            }

            public IEnumerable<WizardCamera> WizardCameras { get; }

            public FactoryDefaultResult Value { get; }
        }

        private enum FactoryDefaultResult
        {
            InvalidCredentials,
            NoContact,
            FactoryDefaultError,
            Successful
        }
    }
}
