/*
 * Adapts the application's Device model to the VAPIX maintenance client. Each operation passes the
 * device through the parameter check, converts it to a VAPIX device through the converter, and
 * then forwards the call with the cancellation token. No results are returned, and exceptions from
 * either step reach the caller.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Maintenance;
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// Wraps the IMaintenanceClient
    /// </summary>
    public class MaintenanceClientWrapper : IMaintenanceClientWrapper
    {
        private readonly IMaintenanceClient maintenanceClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public MaintenanceClientWrapper(
            IMaintenanceClient maintenanceClient,
            IToVapixDeviceConverter toVapixDeviceConverter
            )
        {
            this.maintenanceClient = maintenanceClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }        

        /// <inheritdoc/>
        public async Task SetFactoryDefaultSettingsAsync(Device device, System.Threading.CancellationToken ct)
        {
            // The device is checked before any conversion or request work starts.
            Parameter.RequiresNotNull(device, nameof(device));
            // The token is not given to the conversion, so cancellation can only stop the
            // maintenance request that follows.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await maintenanceClient.SetFactoryDefaultSettingsAsync(vapixDevice, ct);
        }

        /// <inheritdoc/>
        public async Task RestartAsync(Device device, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // The conversion is repeated for every call; converted devices are not kept between
            // operations.
            await maintenanceClient.RestartAsync(vapixDevice, ct);
        }

        /// <inheritdoc/>
        public async Task RestoreSettingsAsync(Device device, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await maintenanceClient.RestoreSettingsAsync(vapixDevice, ct);
        }
    }
}
