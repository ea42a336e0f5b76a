/*
 * Decides whether a camera's firmware can be upgraded. It returns a result holding a status and,
 * once the server has been reached, the latest firmware info. The checks run in order: missing
 * token credentials, then a remote camera, then the server query through the latest-firmware
 * retriever. The first two checks return without any network call. An AxisWebException from the
 * query becomes a server-error status instead of propagating.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess;
using CameraCompanion.SignIn.OAuth;
using JetBrains.Annotations;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class FirmwareUpgradeChecker : IFirmwareUpgradeChecker
    {
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly ICameraService cameraService;
        private readonly ILatestFirmwareRetriever latestFirmwareRetriever;

        public FirmwareUpgradeChecker(ITokenCredentialsService tokenCredentialsService,
            IRemoteAccessInformationService remoteAccessInformationService, ICameraService cameraService,
            ILatestFirmwareRetriever latestFirmwareRetriever)
        {
            this.tokenCredentialsService = tokenCredentialsService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.cameraService = cameraService;
            this.latestFirmwareRetriever = latestFirmwareRetriever;
        }

        public async Task<FirmwareUpgradeCheckResult> CheckForFirmwareUpgradeAsync(
            CameraId cameraId, FirmwareVersion currentFirmwareVersion, string modelName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(currentFirmwareVersion);
            Parameter.RequiresNotNullOrWhiteSpace(modelName);

            // Checked first, so GetCredentials in the server query is only reached when
            // credentials exist.
            if (!tokenCredentialsService.HasCredentials)
            {
                return new FirmwareUpgradeCheckResult(new NoServerCredentialsStatus());
            }

            var camera = cameraService.TryGetCamera(cameraId);
            if (remoteAccessInformationService.IsRemote(camera))
            {
                return new FirmwareUpgradeCheckResult(new IsRemoteStatus());
            }

            try
            {
                // Awaited inside the try, so an AxisWebException thrown asynchronously by the
                // retriever is caught here. Exceptions of any other type still propagate to the
                // caller.
                return await TryGetLatestFirmwareInfoAsync(currentFirmwareVersion, modelName, ct);
            }
            catch (AxisWebException ex)
            {
                Log.Warn($"Error when retrieving firmware information, {ex}");
                return new FirmwareUpgradeCheckResult(new ServerErrorStatus());
            }
        }

        private async Task<FirmwareUpgradeCheckResult> TryGetLatestFirmwareInfoAsync(
            FirmwareVersion currentFirmwareVersion, [NotNull] string modelName, CancellationToken ct)
        {
            var latestFirmwareInfo = await latestFirmwareRetriever
                .GetLatestFirmwareInfoAsync(modelName, tokenCredentialsService.GetCredentials(), ct);

            // A null latest info still yields a result. The retriever returns null when the
            // product or its firmware is missing. In that case the comparer is given a null
            // version and decides whether it counts as newer.
            return HasNewerFirmware(currentFirmwareVersion, latestFirmwareInfo)
                ? new FirmwareUpgradeCheckResult(latestFirmwareInfo, new UpdateAvailableStatus())
                : new FirmwareUpgradeCheckResult(latestFirmwareInfo, new UpToDateStatus());
        }

        private static bool HasNewerFirmware(FirmwareVersion currentFirmwareVersion, FirmwareInfo latestFirmwareInfo)
        {
            return FirmwareComparer.HasNewerFirmware(currentFirmwareVersion, latestFirmwareInfo?.Version);
        }
    }
}
