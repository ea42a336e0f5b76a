/*
 * Works out the Remote Access ACAP status of a device. GetStatusAsync first checks the device
 * characteristics and returns NotSupported when the ACAP is unsupported. Otherwise it gets an
 * ApplicationStatus, either by listing installed applications or, when listing is unavailable, by
 * starting the application and stopping it again if the start reports Stopped. It then maps that
 * status to an AcapStatus, checking a running application for pending one-time setup. No contact,
 * wrong credentials and other VAPIX errors that reach GetStatusAsync become NoContact,
 * InvalidCredentials and Error.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Applications;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    internal class AcapStatusService : IAcapStatusService
    {
        private readonly IApplicationClient applicationClient;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IOnetimeSetupStatusService onetimeSetupStatusService;
        private readonly IAcapStartStopService acapStartStopService;
        private readonly IToVapixDeviceConverter cameraConverter;

        public AcapStatusService(IApplicationClient applicationClient,
                                 IAcapCharacteristicsLookup acapCharacteristicsLookup,
                                 IOnetimeSetupStatusService onetimeSetupStatusService,
                                 IAcapStartStopService acapStartStopService,
                                 IToVapixDeviceConverter cameraConverter)
        {
            this.applicationClient = applicationClient;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.onetimeSetupStatusService = onetimeSetupStatusService;
            this.acapStartStopService = acapStartStopService;
            this.cameraConverter = cameraConverter;
        }

        /// <summary>
        /// The two specific VAPIX exceptions are caught before VapixException, so they keep their
        /// own statuses. C# requires this order because they are VapixException subtypes.
        /// </summary>
        public async Task<AcapStatus> GetStatusAsync(Device device,
                                                     CancellationToken ct)
        {
            try
            {
                var characteristics = await acapCharacteristicsLookup.GetAcapCharacteristicsAsync(device, ct);
                if (!characteristics.SupportsRemoteAccessAcap)
                {
                    Log.Debug($"Remote Access ACAP not supported for {device}");
                    return AcapStatus.NotSupported;
                }

                var applicationStatus = await GetApplicationStatusAsync(device, characteristics, ct);
                var acapStatus = await ToAcapStatusAsync(device, applicationStatus, ct);
                
                Log.Debug($"Remote Access ACAP status {acapStatus} for {device}");
                return acapStatus;
            }
            catch (NoContactException noContactException)
            {
                Log.Warn($"Could not contact device {device}. {noContactException}");
                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException invalidCredentialsException)
            {
                Log.Warn($"Wrong username or password for {device}. {invalidCredentialsException}");
                return AcapStatus.InvalidCredentials;
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Error when contacting device {device}. {vapixException}");
                return AcapStatus.Error;
            }
        }

        private async Task<ApplicationStatus> GetApplicationStatusAsync(Device device,
                                                                        AcapCharacteristics characteristics,
                                                                        CancellationToken ct)
        {
            // Chooses between a read-only listing and the start/stop probe, which briefly changes
            // the application's state on the device.
            if (characteristics.CanListV2Applications)
            {
                return await ListV2ApplicationStatusAsync(device, ct);
            }

            return await GetApplicationStatusForOlderEmbeddedVersionsAsync(device, ct);
        }

        private async Task<ApplicationStatus> ListV2ApplicationStatusAsync(Device device, 
                                                                           CancellationToken ct)
        {
            // Listing errors are logged and treated as NotInstalled rather than reported as Error;
            // no contact and wrong credentials reach GetStatusAsync. A missing "RemoteAccess"
            // entry is also NotInstalled.
            try
            {
                // Names are compared with exact ordinal equality, and only the first matching
                // entry is used.
                var remoteAccessAcap = (await applicationClient.ListInstalledApplicationsV2Async(
                                            await cameraConverter.ToVapixDeviceAsync(device), ct)).FirstOrDefault(
                                                                        acap => acap.Name == "RemoteAccess");
                if (remoteAccessAcap != null)
                {
                    return remoteAccessAcap.Status;
                }
            }
            catch (VapixException vex) when (!(vex is NoContactException) && !(vex is InvalidCredentialsException))
            {
                Log.Warn($"Unable to list applications on {device}: {vex}");
            }

            return ApplicationStatus.NotInstalled;
        }

        private async Task<ApplicationStatus> GetApplicationStatusForOlderEmbeddedVersionsAsync(Device device,
                                                                                      CancellationToken ct)
        {
            // StartAsync returns NoContact, InvalidCredentials and Error as statuses instead of
            // throwing, so those outcomes fall through to NotInstalled here instead of reaching
            // GetStatusAsync's catches.
            var startResult = await acapStartStopService.StartAsync(device, ct);
            if (startResult == AcapStatus.Running)
            {
                return ApplicationStatus.Running;
            }

            if (startResult == AcapStatus.Stopped)
            {
                // Stop the ACAP that we just started
                await acapStartStopService.StopAsync(device, ct);
                return ApplicationStatus.Stopped;
            }

            return ApplicationStatus.NotInstalled;
        }

        private async Task<AcapStatus> ToAcapStatusAsync(Device device,
                                                         ApplicationStatus applicationStatus,
                                                         CancellationToken ct)
        {
            switch (applicationStatus)
            {
                // A running application may still be waiting for one-time setup, which is reported
                // as WaitingToBeConfigured instead of Running.
                case ApplicationStatus.Running:
                    return (await onetimeSetupStatusService.IsAcapWaitingToBeConfiguredAsync(device, ct))
                        ? AcapStatus.WaitingToBeConfigured
                        : AcapStatus.Running;

                case ApplicationStatus.NotInstalled:
                    return AcapStatus.NotInstalled;

                // LicenseError is folded into Stopped, so callers cannot tell it apart from a
                // stopped application.
                case ApplicationStatus.Stopped:
                case ApplicationStatus.LicenseError:
                    return AcapStatus.Stopped;

                default:
                    // Any ApplicationStatus not handled above ends in the exception returned by
                    // Asserter.FailException.
                    throw Asserter.FailException($"Unknown status: {applicationStatus}");
            }
        }
    }
}
