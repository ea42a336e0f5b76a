/*
 * Decides whether the bundled remote access add-on on a device needs installing or upgrading, does
 * so when needed, and reports the outcome as an ApplicationUpgradeStatus. UpgradeAddonAsync gets
 * the bundled version status from remoteAccessAddonService and may ask
 * remoteAccessInformationService whether the device is remote. For a newer or missing add-on it
 * runs UpgradeAddonInternalAsync, which requests a backup before installing and starting the
 * bundled add-on. A failed install is mapped by HandleFailedAddonAsync. Known credential, web,
 * contact and VAPIX exceptions are logged and become UnknownApplicationCompatibility, and
 * cancellation becomes Canceled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web;
using Axis.Vapix;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Addons;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.RemoteAccess.Installation.Addons;
using CameraCompanion.RemoteAccess.Installation.Upgrade;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class AddonUpgradeService : IAddonUpgradeService
    {
        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        private readonly IBackupService backupService;
        private readonly IRemoteAccessAddonService remoteAccessAddonService;

        public AddonUpgradeService(
            IRemoteAccessInformationService remoteAccessInformationService,
            IBackupService backupService,
            IRemoteAccessAddonService remoteAccessAddonService)
        {
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.backupService = backupService;
            this.remoteAccessAddonService = remoteAccessAddonService;
        }

        public Task<ApplicationUpgradeStatus> UpgradeAddonAsync(Device device, CancellationToken ct)
        {
            // A null device fails here, before any logging or device call happens.
            Parameter.RequiresNotNull(device);

            return Log.Context(async () =>
            {
                Log.Info($"Check if remote access addon upgrade is needed for device {device}");
                try
                {
                    var versionStatus = await remoteAccessAddonService.GetBundledVersionStatusAsync(device, ct);
                    Log.Info($"Bundled remote access addon version status: {versionStatus}");

                    // ClientOutOfDate only returns ClientUpgradeNeeded for a remote device. For a
                    // local device it matches neither branch below, so the result is
                    // NoNeedToUpgrade. IsRemoteAsync is only awaited when the status is
                    // ClientOutOfDate.
                    if (versionStatus == BundledVersionStatus.ClientOutOfDate && await remoteAccessInformationService.IsRemoteAsync(device))
                    {
                        return ApplicationUpgradeStatus.ClientUpgradeNeeded;
                    }

                    // A newer bundled version and a missing add-on take the same install path.
                    // They are only told apart again when the install fails.
                    if (versionStatus == BundledVersionStatus.NewerThanInstalled || versionStatus == BundledVersionStatus.NoneInstalled)
                    {
                        if (await UpgradeAddonInternalAsync(device, ct))
                        {
                            return ApplicationUpgradeStatus.UpgradedSuccessfully;
                        }

                        // versionStatus is passed on so the failure result can tell "never
                        // installed" apart from "upgrade failed".
                        return await HandleFailedAddonAsync(device, versionStatus);
                    }

                    return ApplicationUpgradeStatus.NoNeedToUpgrade;
                }
                catch (MissingCredentialsException exception)
                {
                    Log.Warn($"Credentials could not be found for: {device}, {exception.Message}");
                }
                catch (AxisWebException exception)
                {
                    Log.Warn($"Remote Access addon version could not be fetched for: {device}, {exception.Message}");
                }
                catch (NoContactException exception)
                {
                    Log.Warn($"No contact when trying to upgrade Remote Access addon for: {device}, {exception.Message}");
                }
                catch (VapixException exception)
                {
                    Log.Warn($"Failed to upgrade Remote Access addon for: {device}, {exception.Message}");
                }
                catch (OperationCanceledException exception)
                {
                    Log.Info($"Upgrading the Remote Access addon was canceled for: {device}, {exception.Message}");
                    // Cancellation is reported as a status rather than rethrown. Exceptions of
                    // types not listed here still reach the caller.
                    return ApplicationUpgradeStatus.Canceled;
                }

                // Reached only after one of the four logged exceptions above.
                return ApplicationUpgradeStatus.UnknownApplicationCompatibility;
            });
        }

        /// <summary>
        /// With NoneInstalled, the result depends on whether the device is remote: remote gives
        /// NoneInstalledCompatibleCamera, otherwise NoneInstalled. Any other status, such as
        /// NewerThanInstalled, gives FailedToUpgradeCompatibleCamera.
        /// </summary>
        private async Task<ApplicationUpgradeStatus> HandleFailedAddonAsync(Device device, BundledVersionStatus versionStatus)
        {
            Log.Warn($"Upgrading remote access addon failed on device {device}");
            if (versionStatus == BundledVersionStatus.NoneInstalled)
            {
                // This call takes no cancellation token, so it cannot be canceled through ct.
                return await remoteAccessInformationService.IsRemoteAsync(device) ? ApplicationUpgradeStatus.NoneInstalledCompatibleCamera : ApplicationUpgradeStatus.NoneInstalled;
            }

            return ApplicationUpgradeStatus.FailedToUpgradeCompatibleCamera;
        }

        private async Task<bool> UpgradeAddonInternalAsync(Device device, CancellationToken ct)
        {
            // The && short-circuits. The add-on is only installed and started after the backup
            // returns Ok, and any other backup result gives false without touching the add-on.
            return
                (await backupService.RequestBackupAsync(device, ct) == RemoteAccessBackupRequestResult.Ok &&
                    await remoteAccessAddonService.InstallAndStartBundledAddonAsync(device, ct));
        }
    }
}
