/*
 * After installation, rechecks each camera's connectivity and lets any connection problem override
 * its recorded install status. All checks run concurrently through the connectivity service. For
 * each camera a fresh result is built from the same camera and the resolved status. Cameras whose
 * check succeeds keep their original status.
 */
namespace CameraCompanion.SetupWizard.Finish.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.SetupWizard.InstallCameras;

    internal class PostInstallStatusProcessor : IPostInstallStatusProcessor
    {
        private readonly IConnectivityService connectivityService;

        public PostInstallStatusProcessor(IConnectivityService connectivityService)
        {
            this.connectivityService = connectivityService;
        }

        public async Task<List<CameraInstallResult>> ProcessInstallResultAsync(IEnumerable<CameraInstallResult> installResults, CancellationToken ct)
        {
            // Task.WhenAll returns results in the order the tasks were given, so the output list
            // lines up with the input. An exception from any single check faults the whole call.
            return (await Task.WhenAll(installResults.Select(r => ProcessInstallResultAsync(r, ct)).ToList())).ToList();
        }

        private async Task<CameraInstallResult> ProcessInstallResultAsync(CameraInstallResult result, CancellationToken ct)
        {
            ConnectivityResult cameraResult;

            try
            {
                cameraResult = await connectivityService.CheckConnectivityAsync(Devices.ProductInfo.ProductType.Unknown, result.Camera.ToDevice(), ct);
            }
            catch (Axis.Vapix.UserSetupRequiredException)
            {
                cameraResult = ConnectivityResult.InvalidCredentials;
            }

            return new CameraInstallResult(result.Camera, ParseConnectivity(cameraResult, result.Status));
        }

        /// <summary>
        /// For example, NoContact connectivity with an Ok status yields NoContact, while Ok
        /// connectivity with AgentInstallationError keeps AgentInstallationError. Connectivity
        /// values not listed here also keep the status.
        /// </summary>
        private static CameraInstallStatus ParseConnectivity(ConnectivityResult connectivity, CameraInstallStatus status)
        {
            switch (connectivity)
            {
                case ConnectivityResult.InvalidCredentials:
                    return CameraInstallStatus.InvalidCredentials;
                case ConnectivityResult.UntrustedCertificate:
                    return CameraInstallStatus.UntrustedCertificate;
                case ConnectivityResult.NoContact:
                    return CameraInstallStatus.NoContact;
                case ConnectivityResult.Ok:
                default:
                    return status;
            }
        }
    }
}
