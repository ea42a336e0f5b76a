/*
 * Installation plugin that acts only on door-station cameras and only while token credentials
 * exist. For such a camera it installs and starts the notifier application, then configures it
 * only if the start reported Ok.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Applications;
using CameraCompanion.Devices.Applications;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal class DoorStationNotificationInstallation : IAcapInstallationPlugin
    {
        private readonly IDoorStationApplicationService doorStationApplicationService;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public DoorStationNotificationInstallation(
            IDoorStationApplicationService doorStationApplicationService,
            ITokenCredentialsService tokenCredentialsService)
        {
            this.doorStationApplicationService = doorStationApplicationService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task InstallApplicationAsync(
            IEnumerable<InstallCamera> camerasSameSerial,
            IEnumerable<CameraApplication> installedApplications,
            string password,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camerasSameSerial);
            // The sequence must be non-empty. Only its first entry is used, since all entries
            // share one serial number.
            Parameter.Requires(camerasSameSerial.Any());

            InstallCamera camera = camerasSameSerial.First();
            // Without credentials the service registration could not be done, so the camera is
            // skipped quietly; other product types are skipped the same way.
            if (!tokenCredentialsService.HasCredentials || camera.ProductType != Devices.ProductInfo.ProductType.DoorStation)
            {
                return;
            }

            await InstallDoorStationNotificationAsync(camera);
        }

        private async Task InstallDoorStationNotificationAsync(InstallCamera device)
        {
            try
            {
                Log.Info($"Installing Door Station ACAP on {device}");
                // Both steps run with CancellationToken.None, so they are not cancelled through
                // ct.
                var status = await doorStationApplicationService.InstallAndStartAsync(device.ToDevice(), CancellationToken.None)
                    .ConfigureAwait(false);
                // Any status other than Ok ends the installation here without configuring and
                // without logging.
                if (status == CameraApplicationStatus.Ok)
                {
                    Log.Info($"Configuring Door Station ACAP on {device}");
                    await doorStationApplicationService.ConfigureApplicationAsync(device.ToDevice(), CancellationToken.None)
                        .ConfigureAwait(false);
                }
            }
            catch (DoorStationApplicationException ex)
            {
                // DoorStationApplicationException, which ConfigureApplicationAsync throws for its
                // non-fatal failures, is logged as a warning and not rethrown. Exceptions of other
                // types propagate to the caller.
                Log.Warn($"Failed to install door station acap on: {device} {ex}");
            }
        }
    }
}
