/*
 * Runs the remote access workflow for one camera and reports each step as a status update through
 * the mediator. The public entry points check the camera's UPnP state, read the application status
 * or check connectivity, and then hand the real work to abstract hooks that subclasses implement.
 * Every report goes through TryGetUpdateStatusDataAsync, and its result is published only when it
 * is not null. TryEnableRemoteAccessAsync is a shared helper for subclasses: it picks an enable
 * path from the current application status, then checks connectivity and retries once through the
 * not-installed path. CheckAndUpgradeRemoteAccessApplicationAsync wraps the upgrade service for a
 * single device.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.RemoteAccess;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Installation;
using Common.Mediating;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal abstract class RemoteAccessConfigurationServiceBase : IRemoteAccessConfigurationService
    {
        /// <summary>
        /// Used by both UPnP checks: the one before enabling and the one when the application is
        /// waiting to be configured.
        /// </summary>
        private readonly IUpnpService upnpService;
        /// <summary>
        /// Receives every non-null RemoteAccessUpdateStatusData built by the subclass.
        /// </summary>
        private readonly IMediator mediator;
        /// <summary>
        /// Used only by CheckAndUpgradeRemoteAccessApplicationAsync.
        /// </summary>
        private readonly IRemoteAccessUpgradeService remoteAccessUpgradeService;

        public abstract RemoteAccessApplicationType RemoteAccessApplicationType { get; }

        protected RemoteAccessConfigurationServiceBase(IUpnpService upnpService, IMediator mediator, IRemoteAccessUpgradeService remoteAccessUpgradeService)
        {
            this.upnpService = upnpService;
            this.mediator = mediator;
            this.remoteAccessUpgradeService = remoteAccessUpgradeService;
        }

        /// <summary>
        /// A null camera throws before any work starts. A UPnP-connected camera stops the flow
        /// early, and so does a failed UPnP check. Only the UPnP check sits inside the try, so
        /// exceptions thrown by EnableRemoteAccessAsync are not caught here.
        /// </summary>
        public Task EnableRemoteAccessOnCamerasAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            return Log.Context(async () =>
            {
                try
                {
                    var isUpnpConnected = await upnpService.IsCameraUpnpConnectedAsync(camera, ct);
                    if (isUpnpConnected)
                    {
                        Log.Info("Remote access cannot be installed and configured since one or more cameras is UPnP connected. Cameras need to be locally accessible.");
                        // Unticked and not configurable, so the camera is reported as blocked
                        // until it is reachable locally.
                        await NotifyUpdateStatusOnCamerasAsync(camera, false, false, RemoteAccessStatus.UpnpConnected);
                        return;
                    }
                }
                catch (RemoteAccessException ex)
                {
                    Log.Warn("Could not get whether UPnP is enabled. {0}.", ex);
                    // Configurable stays true here, unlike the UPnP-connected case, so the camera
                    // is not locked.
                    await NotifyUpdateStatusOnCamerasAsync(camera, false, true, RemoteAccessStatus.NoInternetConnection);
                    return;
                }

                Log.Info("Enabling Remote Access for device: {0}", camera.Device);
                await EnableRemoteAccessAsync(camera, ct);
            });
        }

        /// <summary>
        /// Publishes CheckingStatus first; through the switch overload that becomes unticked and
        /// not configurable. The status returned by the connectivity check is not used in this
        /// method.
        /// </summary>
        public async Task CheckStatusAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            await NotifyUpdateStatusOnCamerasAsync(camera, RemoteAccessStatus.CheckingStatus, ct);
            await CheckRemoteAccessConnectivityAsync(camera, ct);
        }

        /// <summary>
        /// Turns the application status into ticked and configurable flags through the switch
        /// overload below.
        /// </summary>
        public async Task SyncWithApplicationStatusAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            var appStatus = await GetApplicationStatusAsync(camera, ct);
            await NotifyUpdateStatusOnCamerasAsync(camera, appStatus, ct);
        }

        public abstract Task DisableRemoteAccessAsync(Camera camera, CancellationToken ct);
        /// <summary>
        /// May return null; NotifyUpdateStatusOnCamerasAsync then publishes nothing for that
        /// update.
        /// </summary>
        protected abstract Task<RemoteAccessUpdateStatusData> TryGetUpdateStatusDataAsync(Camera camera, bool ticked, bool configurable, RemoteAccessStatus status);
        protected abstract Task EnableRemoteAccessAsync(Camera camera, CancellationToken ct);
        protected abstract Task<RemoteAccessStatus> GetApplicationStatusAsync(Camera camera, CancellationToken ct);
        protected abstract Task<RemoteAccessStatus> CheckRemoteAccessConnectivityAsync(Camera camera, CancellationToken ct);
        protected abstract Task<bool> EnableFromWaitingToBeConfiguredStatusAsync(Camera camera, CancellationToken ct);
        protected abstract Task<bool> EnableFromNotInstalledStatusAsync(Camera camera, CancellationToken ct);
        protected abstract Task<bool> EnableFromStoppedStatusAsync(Camera camera, CancellationToken ct);

        protected async Task NotifyUpdateStatusOnCamerasAsync(Camera camera, bool ticked, bool configurable, RemoteAccessStatus status)
        {
            var updateStatusData = await TryGetUpdateStatusDataAsync(camera, ticked, configurable, status);

            if (updateStatusData != null)
            {
                mediator.NotifyNewData(updateStatusData);
            }
        }

        /// <summary>
        /// Derives the two flags from the status. Running gives (true, true). Stopped and
        /// NotInstalled give (false, true). WaitingToBeConfigured needs a UPnP check first. Any
        /// other status gives (false, false); for example, CheckingStatus is published unticked and
        /// not configurable.
        /// </summary>
        protected async Task NotifyUpdateStatusOnCamerasAsync(Camera camera, RemoteAccessStatus status, CancellationToken ct)
        {
            switch (status)
            {
                case RemoteAccessStatus.Running:
                    await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.Running);
                    break;
                case RemoteAccessStatus.Stopped:
                    await NotifyUpdateStatusOnCamerasAsync(camera, false, true, RemoteAccessStatus.Stopped);
                    break;
                case RemoteAccessStatus.NotInstalled:
                    await NotifyUpdateStatusOnCamerasAsync(camera, false, true, RemoteAccessStatus.NotInstalled);
                    break;
                case RemoteAccessStatus.WaitingToBeConfigured:
                    // A UPnP-connected camera is reported as UpnpConnected rather than waiting. If
                    // the UPnP check throws RemoteAccessException, the camera is reported as
                    // having no internet connection. Only when neither happens is
                    // WaitingToBeConfigured published, ticked.
                    try
                    {
                        var isUpnpConnected = await upnpService.IsCameraUpnpConnectedAsync(camera, ct);
                        if (isUpnpConnected)
                        {
                            await NotifyUpdateStatusOnCamerasAsync(camera, false, false, RemoteAccessStatus.UpnpConnected);
                            break;
                        }
                    }
                    catch (RemoteAccessException)
                    {
                        await NotifyUpdateStatusOnCamerasAsync(camera, false, true, RemoteAccessStatus.NoInternetConnection);
                        return;
                    }
                    await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.WaitingToBeConfigured);
                    break;
                default:
                    await NotifyUpdateStatusOnCamerasAsync(camera, false, false, status);
                    break;
            }
        }

        /// <summary>
        /// Publishes Configuring, then chooses an enable hook from the application status. Running
        /// counts as enabled without calling any hook; a status with no case, such as Error, counts
        /// as not enabled. After a successful enable, only a NoConnectivity result causes another
        /// publish here; any other connectivity result is left to the subclass hooks.
        /// </summary>
        protected async Task TryEnableRemoteAccessAsync(Camera camera, CancellationToken ct)
        {
            await NotifyUpdateStatusOnCamerasAsync(camera, false, false, RemoteAccessStatus.Configuring);

            var appStatus = await GetApplicationStatusAsync(camera, ct);
            bool externalAppEnabled;
            switch (appStatus)
            {
                case RemoteAccessStatus.Stopped:
                    externalAppEnabled = await EnableFromStoppedStatusAsync(camera, ct);
                    break;
                case RemoteAccessStatus.NotInstalled:
                    externalAppEnabled = await EnableFromNotInstalledStatusAsync(camera, ct);
                    break;
                case RemoteAccessStatus.WaitingToBeConfigured:
                    externalAppEnabled = await EnableFromWaitingToBeConfiguredStatusAsync(camera, ct);
                    break;
                case RemoteAccessStatus.Running:
                    externalAppEnabled = true;
                    break;
                default:
                    externalAppEnabled = false;
                    break;
            }

            if (externalAppEnabled)
            {
                // Tried only when the application is believed to be running or was just enabled.
                var connectivityStatus = await CheckRemoteAccessConnectivityAsync(camera, ct);
                if (connectivityStatus == RemoteAccessStatus.NoConnectivity)
                {
                    //Could just be that the remote access application needs to be reinstalled for connectivity
                    await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.Configuring);
                    // The retry runs once, and its bool result is ignored; the connectivity
                    // checked next decides what gets reported.
                    await EnableFromNotInstalledStatusAsync(camera, ct);
                    // The inner connectivity check finishes before the publish, so the reported
                    // status is the result after the reinstall.
                    await NotifyUpdateStatusOnCamerasAsync(camera, true, true , await CheckRemoteAccessConnectivityAsync(camera, ct));
                }
            }
            else
            {
                // Reported ticked and configurable; the message converter shows this status with
                // the error text.
                await NotifyUpdateStatusOnCamerasAsync(camera, true, true, RemoteAccessStatus.WaitingToBeConfigured);
            }
        }

        /// <summary>
        /// Wraps the device in a one-item list for the batch upgrade service. It returns true only
        /// for FinishedNeedsCameraReboot; every other result, listed or not, falls through to
        /// false.
        /// </summary>
        protected async Task<bool> CheckAndUpgradeRemoteAccessApplicationAsync(Device device, CancellationToken ct)
        {
            var devices = new List<Device> { device };
            var result = await remoteAccessUpgradeService.UpgradeRemoteAccessApplicationAsync(devices, ct);
            switch (result)
            {
                case RemoteAccessUpgradeResult.FinishedNeedsCameraReboot:
                    return true;
                case RemoteAccessUpgradeResult.FailedOrUnattended:
                case RemoteAccessUpgradeResult.CanceledNotAllowed:
                case RemoteAccessUpgradeResult.CanceledByUser:
                case RemoteAccessUpgradeResult.InternalError:
                    break;
                default:
                    break;
            }
            return false;
        }
    }
}
