/*
 * Reports a ConfigurationError under the NvrTunnelMissingStorageDevice priority when the NVR
 * gateway repairer says configuration for the tunneled camera is missing. Otherwise it returns a
 * result without an error under the same priority.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.Validators.Private.Plugins.Tunnel
{
    internal class GatewayValidator : IConfigurationValidatorPlugin
    {
        private readonly INvrMissingGatewayConfigurationRepairer nvrMissingGatewayConfigurationRepairer;

        public GatewayValidator(INvrMissingGatewayConfigurationRepairer nvrMissingGatewayConfigurationRepairer)
        {
            this.nvrMissingGatewayConfigurationRepairer = nvrMissingGatewayConfigurationRepairer;
        }

        public async Task<ValidationResult> ValidateAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            // NvrTunnelDeviceValidator shares this priority, but its failure carries a
            // StorageError instead of a ConfigurationError.
            var isMissingConfiguration =
                await nvrMissingGatewayConfigurationRepairer.MissingGatewayConfigurationAsync(camera);
            if (isMissingConfiguration)
            {
                Log.Info($"Nvr has no configuration for tunneled device {camera}.");
                return new ValidationResult(
                    Priority.NvrTunnelMissingStorageDevice,
                    new ConfigurationError(camera));
            }

            return new ValidationResult(Priority.NvrTunnelMissingStorageDevice);
        }
    }
}
