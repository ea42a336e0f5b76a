/*
 * Works out the Remote Access ACAP's state on a device as a RemoteAccessStatus. GetStatusAsync
 * first checks support through the characteristics lookup. It then reads the raw ApplicationStatus
 * either from the V2 application list or, on devices that cannot list V2 applications, by trying
 * to start the ACAP and stopping it again. ToRemoteAccessStatusAsync maps that raw status, asking
 * the one-time-setup service whether a running ACAP still awaits configuration. Inside the
 * helpers, NoContactException and InvalidCredentialsException are let through to GetStatusAsync,
 * while other VAPIX errors there count as NotInstalled.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Applications;
    using CameraCompanion.Wrappers.Vapix.Application;
    using Axis.Vapix;
    using Axis.Vapix.Applications;

    internal class RemoteAccessAcapStatusService : IRemoteAccessAcapStatusService
    {
        private readonly IApplicationClientWrapper applicationClientWrapper;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IOnetimeSetupStatusService onetimeSetupStatusService;
        private readonly IRemoteAccessStartStopService remoteAccessStartStopService;

        public RemoteAccessAcapStatusService(IApplicationClientWrapper applicationClientWrapper, IAcapCharacteristicsLookup acapCharacteristicsLookup, IOnetimeSetupStatusService onetimeSetupStatusService, IRemoteAccessStartStopService remoteAccessStartStopService)
        {
            this.applicationClientWrapper = applicationClientWrapper;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.onetimeSetupStatusService = onetimeSetupStatusService;
            this.remoteAccessStartStopService = remoteAccessStartStopService;
        }

        public async Task<RemoteAccessStatus> GetStatusAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // Errors from the characteristics lookup and from the helpers land in the handlers
            // below. NoContactException and InvalidCredentialsException map to their own statuses,
            // and any other VapixException maps to Error.
            try
            {
                var characteristics = await this.acapCharacteristicsLookup.GetAcapCharacteristicsAsync(device, ct);
                if (!characteristics.SupportsRemoteAccessAcap)
                {
                    Log.Debug($"Remote Access ACAP not supported for {device}");
                    return RemoteAccessStatus.NotSupported;
                }
                var status = await this.GetApplicationStatusAsync(device, characteristics, ct);
                var remoteAccessStatus = await this.ToRemoteAccessStatusAsync(device, status, ct);
                Log.Debug($"Remote Access ACAP status {remoteAccessStatus} for {device}");
                return remoteAccessStatus;
            }
            catch (NoContactException e)
            {
                Log.Warn($"Could not contact device {device}. {e}");
                return RemoteAccessStatus.NoContact;
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn($"Wrong username or password for {device}. {e}");
                return RemoteAccessStatus.InvalidCredentials;
            }
            catch (VapixException e)
            {
                Log.Warn($"Error when contacting device {device}. {e}");
                return RemoteAccessStatus.Error;
            }
        }

        private async Task<ApplicationStatus> GetApplicationStatusAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct)
        {
            // Devices that can list V2 applications are queried directly. The others fall back to
            // a probe that changes the ACAP's run state.
            if (characteristics.CanListV2Applications)
            {
                return await this.ListV2ApplicationStatusAsync(device, ct);
            }
            
            return await this.GetApplicationStatusForOlderEmbeddedVersionsAsync(device, ct);
        }

        private async Task<ApplicationStatus> ListV2ApplicationStatusAsync(Device device, CancellationToken ct)
        {
            try
            {
                var applications = await this.applicationClientWrapper.ListInstalledApplicationsV2Async(device, ct);
                // The ACAP is matched by the exact name RemoteAccess. No match, including an empty
                // list, makes FirstOrDefault return null, which yields NotInstalled.
                var remoteAccessAcap = applications.FirstOrDefault(acap => acap.Name == "RemoteAccess");
                return remoteAccessAcap?.Status ?? ApplicationStatus.NotInstalled;
            }
            catch (VapixException e) when (!(e is NoContactException) && !(e is InvalidCredentialsException))
            {
                Log.Warn("Unable to list applications on {0}: {1}", device, e);
                return ApplicationStatus.NotInstalled;
            }
        }

        private async Task<ApplicationStatus> GetApplicationStatusForOlderEmbeddedVersionsAsync(Device device, CancellationToken ct)
        {
            try
            {
                // The status is inferred from a start attempt. Failure is read as already Running.
                // Success means the ACAP had been stopped, so it is stopped again to leave it as
                // found, and the StopAsync result is ignored. Any other result falls through to
                // NotInstalled.
                var startResult = await this.applicationClientWrapper.StartApplicationAsync(device, "RemoteAccess", ct);
                if (startResult == ApplicationControlResult.Failure)
                {
                    return ApplicationStatus.Running;
                }
                else if (startResult == ApplicationControlResult.Success)
                {
                    await this.remoteAccessStartStopService.StopAsync(device, ct);
                    return ApplicationStatus.Stopped;
                }
            }
            catch (VapixException e) when (!(e is NoContactException) && !(e is InvalidCredentialsException))
            {
                Log.Warn($"Failed to start the Remote Access ACAP: {e}");
                return ApplicationStatus.NotInstalled;
            }

            return ApplicationStatus.NotInstalled;
        }

        private async Task<RemoteAccessStatus> ToRemoteAccessStatusAsync(Device device, ApplicationStatus applicationStatus, CancellationToken ct)
        {
            switch (applicationStatus)
            {
                case ApplicationStatus.Running:
                    // A running ACAP that is still waiting for its one-time setup is reported as
                    // WaitingToBeConfigured; otherwise it is reported as Running.
                    return await this.onetimeSetupStatusService.IsAcapWaitingToBeConfiguredAsync(device, ct) ? RemoteAccessStatus.WaitingToBeConfigured : RemoteAccessStatus.Running;
                case ApplicationStatus.NotInstalled:
                    return RemoteAccessStatus.NotInstalled;
                case ApplicationStatus.Stopped:
                // Unknown is folded into Stopped together with Stopped.
                case ApplicationStatus.Unknown:
                    return RemoteAccessStatus.Stopped;
                default:
                    // Any other ApplicationStatus value throws through Asserter instead of being
                    // mapped.
                    throw Asserter.FailException("Unknown status: {0}", applicationStatus);
            }
        }
    }
}
