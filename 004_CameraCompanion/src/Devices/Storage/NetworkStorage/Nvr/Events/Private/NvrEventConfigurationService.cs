/*
 * Turns event delivery on or off for one camera, identified by serial number, on a recorder
 * device. Each call first asks the API service whether the device offers the "recording-group"
 * API. If it does, the device is converted to a Vapix device and the events-enabled state is set
 * through the external device client; otherwise the call falls back to the events-enabled client
 * wrapper. NvrException and VapixException are logged as warnings and turned into a false result,
 * so callers get true or false for those failures.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Wrappers.Vapix.Nvr.Event;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.ExternalDevice;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events.Private
{
    internal class NvrEventConfigurationService : INvrEventConfigurationService
    {
        private readonly INvrEventsEnabledClientWrapper nvrEventsEnabledClientWrapper;
        private readonly IExternalDeviceClientV2 externalDeviceClientV2;
        private readonly Cameras.IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly Devices.Api.IApiService apiService;

        public NvrEventConfigurationService(INvrEventsEnabledClientWrapper nvrEventsEnabledClientWrapper,
            IExternalDeviceClientV2 externalDeviceClientV2,
            IApiService apiService,
            Cameras.IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.nvrEventsEnabledClientWrapper = nvrEventsEnabledClientWrapper;
            this.externalDeviceClientV2 = externalDeviceClientV2;
            this.apiService = apiService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Argument checks run before the try block, so a null device or a blank serial throws
        /// instead of returning false. Any exception type other than the two caught below also
        /// reaches the caller.
        /// </summary>
        public async Task<bool> EnableEventsAsync(Device device, string cameraSerialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerialNumber);

            Log.Info($"Enabling events on {device} for {cameraSerialNumber}.");
            try
            {
                var hasNvr55Api = await apiService.IsApiAvailableAsync(device, "recording-group", ct).ConfigureAwait(false);
                if (hasNvr55Api)
                {
                    // The conversion happens only on this path; the fallback below is given the
                    // original device.
                    var device2 = await toVapixDeviceConverter.ToVapixDeviceAsync(device).ConfigureAwait(false);
                    await externalDeviceClientV2.SetEventsEnabledStateAsync(device2, cameraSerialNumber, true, ct).ConfigureAwait(false);
                    return true;
                }

                // Fallback to Vapix call directly
                await nvrEventsEnabledClientWrapper.EnableAsync(device, cameraSerialNumber, ct).ConfigureAwait(false);
                return true;
            }
            catch (NvrException e)
            {
                // Returning false lets the caller carry on, and the exception text is kept only in
                // the log.
                Log.Warn($"Failed to enable events on NVR {device}. {e}.");
                return false;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to enable events on NVR {device}. {e}.");
                return false;
            }
        }

        /// <summary>
        /// Returns true once the recorder accepted the change. An NvrException or VapixException is
        /// logged and gives false.
        /// </summary>
        public async Task<bool> DisableEventsAsync(Device device, string cameraSerialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerialNumber);

            Log.Info($"Disabling events on {device} for {cameraSerialNumber}.");
            try
            {
                // Unlike enabling, the conversion runs before the API check, so it also runs when
                // the fallback path is taken, and anything it throws is handled by the catch
                // blocks or reaches the caller either way.
                var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device).ConfigureAwait(false);
                var hasNvr55Api = await apiService.IsApiAvailableAsync(device, "recording-group", ct).ConfigureAwait(false);
                if (hasNvr55Api)
                {
                    await externalDeviceClientV2.SetEventsEnabledStateAsync(vapixDevice, cameraSerialNumber, false, ct).ConfigureAwait(false);
                    return true;
                }

                // Fallback to Vapix call directly
                await nvrEventsEnabledClientWrapper.DisableAsync(device, cameraSerialNumber, ct).ConfigureAwait(false);
                return true;
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to disable events on NVR {device}. {e}.");
                return false;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to disable events on NVR {device}. {e}.");
                return false;
            }
        }
    }
}
