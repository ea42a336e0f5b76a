/*
 * Decides whether a device's installed Remote Access ACAP needs upgrading and, if so, performs the
 * upgrade. UpgradeAcapAsync reads the installed version through the version service and the
 * bundled version through the characteristics lookup, then compares them. A remote device whose
 * installed major version is ahead of the bundled one yields a client-upgrade request. An
 * installed version below the bundled one triggers a backup request, and the bundled ACAP is
 * installed only if that backup returns Ok. A failed upgrade is classified by major version and by
 * whether the device is remote, and the caught exception types all collapse into
 * UnknownApplicationCompatibility.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Web;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Applications;
    using CameraCompanion.RemoteAccess.Certificates;
    using CameraCompanion.RemoteAccess.Private;
    using IBackupService = CameraCompanion.RemoteAccess.Installation.Upgrade.IBackupService;

    internal class AcapUpgradeService : IAcapUpgradeService
    {
        private readonly IAcapInstallService acapInstallService;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IAcapVersionService acapVersionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IBackupService backupService;

        public AcapUpgradeService(
            IAcapInstallService acapInstallService, 
            IAcapCharacteristicsLookup acapCharacteristicsLookup, 
            IAcapVersionService acapVersionService,
            IRemoteAccessInformationService remoteAccessInformationService,
            IBackupService backupService)
        {
            this.acapInstallService = acapInstallService;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.acapVersionService = acapVersionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.backupService = backupService;
        }

        /// <summary>
        /// The whole check runs as the delegate handed to Log.Context. Example: installed 2.1 and
        /// bundled 1.5 on a remote device gives ClientUpgradeNeeded. The same versions on a local
        /// device give NoNeedToUpgrade. Installed 1.2 and bundled 1.5 leads to an upgrade attempt.
        /// </summary>
        public Task<ApplicationUpgradeStatus> UpgradeAcapAsync(Device device, CertificateData certificateData, CancellationToken ct)
        {
            return Log.Context(
                async () =>
                    {
                        Log.Info("Check if ACAP upgrade is needed for device {0}", device);
                        Parameter.RequiresNotNull(device, nameof(device));
                        Parameter.RequiresNotNull(certificateData, nameof(certificateData));

                        try
                        {
                            // Throws CertificateException when the application certificate is
                            // null. The bundled-version lookup turns a VapixException into
                            // RemoteAccessUpgradeException, so both failures land in the catch
                            // blocks below.
                            var acapVersion = await this.acapVersionService.GetVersionAsync(device, certificateData, ct);
                            var bundledVersion = await this.GetBundledAcapVersionAsync(device, ct);
                            Log.Debug("Installed ACAP version: {0}, Bundled ACAP version: {1}", acapVersion, bundledVersion);

                            // The remote check is awaited first, and IsClientOld is evaluated only
                            // for remote devices. This order matters: a local device with a newer
                            // major version falls through and, not being older, reports
                            // NoNeedToUpgrade.
                            if (await this.remoteAccessInformationService.IsRemoteAsync(device) && IsClientOld(acapVersion, bundledVersion, device))
                            {
                                return ApplicationUpgradeStatus.ClientUpgradeNeeded;
                            }

                            // Uses the full System.Version comparison, in which unset components
                            // count as -1. So 1.5 sorts below 1.5.0 and would be treated as older.
                            if (IsAcapOld(acapVersion, bundledVersion, device))
                            {
                                // A false result covers three cases: a backup result other than
                                // Ok, and an install result of NotSupported or Failed.
                                return await this.UpgradeAcapInternalAsync(device, ct)
                                    ? ApplicationUpgradeStatus.UpgradedSuccessfully
                                    : await this.HandleFailedUpgradeAsync(device, acapVersion, bundledVersion);
                            }

                            return ApplicationUpgradeStatus.NoNeedToUpgrade;
                        }
                        catch (MissingCredentialsException missingCredentialsException)
                        {
                            Log.Warn("Credentials could not be found for: {0}, {1}", device, missingCredentialsException.Message);
                        }
                        catch (AxisWebException axisWebException)
                        {
                            Log.Warn("Remote Access ACAP version could not be fetched for: {0}, {1}", device, axisWebException.Message);
                        }
                        catch (NoContactException noContactException)
                        {
                            Log.Warn("No contact when trying to upgrade Remote Access ACAP for: {0}, {1}", device, noContactException.Message);
                        }
                        catch (RemoteAccessUpgradeException remoteAccessUpgradeException)
                        {
                            Log.Warn("Remote Access ACAP upgrade failed for: {0}, {1}", device, remoteAccessUpgradeException.Message);
                        }
                        catch (CertificateException certificateException)
                        {
                            Log.Warn("Certificate error when getting information about the Remote Access ACAP for: {0}. {1}", device, certificateException);
                        }

                        // Reached only after one of the five caught exception types. Any other
                        // exception, including cancellation, propagates to the caller.
                        return ApplicationUpgradeStatus.UnknownApplicationCompatibility;
                    });
        }

        /// <summary>
        /// Reached only when the installed version is below the bundled one, so differing majors
        /// mean the installed major is lower. Example: 1.2 to 1.5 gives
        /// FailedToUpgradeCompatibleCamera, while 1.2 to 2.0 on a remote device gives
        /// FailedToUpgradeIncompatibleRemoteCamera. The remote status is queried again here rather
        /// than reused from the first check.
        /// </summary>
        private async Task<ApplicationUpgradeStatus> HandleFailedUpgradeAsync(Device device, Version acapVersion, Version bundledVersion)
        {
            Log.Warn("Upgrading acap from v{0} to v{1} failed on device {2}", acapVersion, bundledVersion, device);
            if (acapVersion.Major == bundledVersion.Major)
            {
                return ApplicationUpgradeStatus.FailedToUpgradeCompatibleCamera;
            }

            return await this.remoteAccessInformationService.IsRemoteAsync(device)
                       ? ApplicationUpgradeStatus.FailedToUpgradeIncompatibleRemoteCamera
                       : ApplicationUpgradeStatus.FailedToUpgradeIncompatibleLocalCamera;
        }

        /// <summary>
        /// Maps the install result to a bool: Successfully is true, and NotSupported or Failed is
        /// false. Any other enum value throws the exception built by Asserter.FailException.
        /// </summary>
        private async Task<bool> InstallBundledAcapAsync(Device device, CancellationToken ct)
        {
            var result = await this.acapInstallService.InstallAcapAsync(device, ct);
            switch (result)
            {
                case RemoteAccessInstallationResult.Successfully:
                    Log.Info("Remote Access ACAP was successfully installed for device {0}", device);
                    return true;
                case RemoteAccessInstallationResult.NotSupported:
                case RemoteAccessInstallationResult.Failed:
                    return false;
                default:
                    throw Asserter.FailException("Unsupported result: {0}", result);
            }
        }

        /// <summary>
        /// The backup request must return Ok before anything is installed. Any other backup result
        /// is logged and returns false, leaving the installed ACAP untouched.
        /// </summary>
        private async Task<bool> UpgradeAcapInternalAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var backupResult = await this.backupService.RequestBackupAsync(device, ct);
            if (backupResult == RemoteAccessBackupRequestResult.Ok)
            {
                Log.Info("Upgrading Remote Access ACAP for. {0}", device);
                return await this.InstallBundledAcapAsync(device, ct);
            }

            Log.Warn("Failed to upgrade Remote Access ACAP.{0}. {1}", device, backupResult);
            return false;
        }

        /// <summary>
        /// Only VapixException is wrapped, so that UpgradeAcapAsync catches it as an upgrade
        /// failure. Other exceptions from the lookup propagate unchanged.
        /// </summary>
        private async Task<Version> GetBundledAcapVersionAsync(Device device, CancellationToken ct)
        {
            try
            {
                return (await this.acapCharacteristicsLookup.GetAcapCharacteristicsAsync(device, ct)).BundledRemoteAccessApplicationVersion;
            }
            catch (VapixException ex)
            {
                Log.Warn("Error getting parameters for the acap characteristics {0}. {1}", device, ex);
                throw new RemoteAccessUpgradeException("Failed to get bundled version for device " + device, ex);
            }
        }

        /// <summary>
        /// Compares only the major component. Installed 3.0 against bundled 2.9 returns true, while
        /// 2.9 against 2.1 returns false.
        /// </summary>
        private static bool IsClientOld(Version acapVersion, Version bundledVersion, Device device)
        {
            if (acapVersion.Major > bundledVersion.Major)
            {
                Log.Info("Remote Access ACAP major version newer than bundled for camera {0}. Client upgrade needed. Remote Access ACAP version = {1}, bundled = {2}", device, acapVersion, bundledVersion);
                return true;
            }

            return false;
        }

        private static bool IsAcapOld(Version acapVersion, Version bundledVersion, Device device)
        {
            if (acapVersion < bundledVersion)
            {
                Log.Info("Remote Access ACAP version older than bundled for device {0}. Remote Access ACAP version = {1}, bundled = {2}", device, acapVersion, bundledVersion);
                return true;
            }

            return false;
        }
    }
}
