/*
 * Asks the NVR stream storage verifier whether the camera's storage device is ok. If not, it
 * returns a StorageError under the NvrTunnelMissingStorageDevice priority; otherwise a result
 * without an error.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using Axis.Core.Contracts;

namespace CameraCompanion.Configuration.Validators.Private.Plugins.Tunnel
{
    internal class NvrTunnelDeviceValidator : IConfigurationValidatorPlugin
    {
        private readonly INvrStreamStorageVerifier nvrStreamStorageVerifier;

        public NvrTunnelDeviceValidator(INvrStreamStorageVerifier nvrStreamStorageVerifier)
        {
            this.nvrStreamStorageVerifier = nvrStreamStorageVerifier;
        }

        public async Task<ValidationResult> ValidateAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            // A false answer is the only failure path, and unlike the gateway check it is not
            // logged here.
            var isStorageOk = await nvrStreamStorageVerifier.IsStorageDeviceOkAsync(camera);
            if (!isStorageOk)
            {
                return new ValidationResult(Priority.NvrTunnelMissingStorageDevice, new StorageError(camera));
            }

            return new ValidationResult(Priority.NvrTunnelMissingStorageDevice);
        }
    }
}
