/*
 * Answers whether the stored credentials for a device, looked up by serial number, are still
 * accepted by that device. Cameras are checked first, through the credentials verifier. The NVR
 * service is consulted only when no camera matches, and the NVR check goes through its own
 * authentication client. Known device-specific exceptions are logged and turned into false, and an
 * unknown serial yields false without any network call.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Nvr.Authentication;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Credentials.Private
{
    internal class AuthenticationService : IAuthenticationService
    {
        private readonly INvrService nvrService;
        private readonly ICameraService cameraService;
        private readonly INvrAuthenticationClient nvrAuthenticationClient;
        private readonly ICredentialsVerifier credentialsVerifier;

        public AuthenticationService(INvrService nvrService,
            ICameraService cameraService,
            INvrAuthenticationClient nvrAuthenticationClient,
            ICredentialsVerifier credentialsVerifier)
        {
            this.nvrService = nvrService;
            this.cameraService = cameraService;
            this.nvrAuthenticationClient = nvrAuthenticationClient;
            this.credentialsVerifier = credentialsVerifier;
        }

        public Task<bool> IsAuthenticationValidAsync(string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            // A serial known to both services is treated as a camera, because this lookup comes
            // first.
            var device = cameraService.TryGetDevice(serial);
            if (device != null)
            {
                return IsCameraAuthenticationValidAsync(device, ct);
            }

            if (nvrService.TryGetDevice(serial, out device))
            {
                return IsNvrAuthenticationValidAsync(device, ct);
            }

            Log.Info($"No device with serial {serial} could be retrieved.");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Success means CheckAuthenticationAsync returned without throwing. Only NvrException is
        /// mapped to false; other exception types reach the caller.
        /// </summary>
        private async Task<bool> IsNvrAuthenticationValidAsync(Device device, CancellationToken ct)
        {
            try
            {
                await nvrAuthenticationClient.CheckAuthenticationAsync(device, ct);
                return true;
            }
            catch (NvrException e)
            {
                Log.Warn("NVR exception when authenticating: {0}", e.Message);
            }

            return false;
        }

        /// <summary>
        /// With CredentialsVerifier as the implementation, rejected credentials come back as false
        /// rather than as an exception. A VapixException from the request is logged here and also
        /// yields false.
        /// </summary>
        private async Task<bool> IsCameraAuthenticationValidAsync(Device device, CancellationToken ct)
        {
            try
            {
                var isCredentialsValid = await credentialsVerifier.IsCredentialsValidAsync(device, ct);
                return isCredentialsValid;
            }
            catch (VapixException e)
            {
                Log.Warn("Camera exception when authenticating: {0}", e.Message);
            }

            return false;
        }
    }
}
