/*
 * Adapts NVR information queries onto the shared info client, accepting a Device, a VapixDevice,
 * or connection details with credentials. Each method checks its arguments and turns them into a
 * VapixDevice through the injected converter. That conversion is awaited for a Device, synchronous
 * for ConnectionInfo with credentials, and skipped when a VapixDevice is passed. Each method then
 * issues one client call. Most results pass through NvrClientCallsWrapper.AwaitNvrRequestAsync and
 * are returned either as is or wrapped in FirmwareVersion. The capabilities query instead combines
 * a raw info-client result with a separate API-availability check.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr.Info;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Info.Private
{
    class NvrInfoClientWrapper : INvrInfoClientWrapper
    {
        private readonly IInfoClient infoClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IApiService apiService;
        public NvrInfoClientWrapper(IInfoClient infoClient, IToVapixDeviceConverter toVapixDeviceConverter, IApiService apiService)
        {
            this.infoClient = infoClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.apiService = apiService;
        }
        /// <summary>
        /// Makes two calls in sequence. The info client supplies MaxDevices and
        /// StorageCapacityInMB, and the API service reports whether "disk-management" is available
        /// on the original Device rather than the converted one. The three values form the
        /// NvrCapabilitiesInfo. Unlike the sibling methods, neither call goes through
        /// AwaitNvrRequestAsync.
        /// </summary>
        public async Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var caps = await infoClient.GetCapabilitiesAsync(vapixDevice, ct).ConfigureAwait(false);
            var diskManagement = await apiService.IsApiAvailableAsync(device, "disk-management", ct).ConfigureAwait(false);
            return new NvrCapabilitiesInfo(caps.MaxDevices, caps.StorageCapacityInMB, diskManagement);
        }


        public async Task<string> GetHardwareIdAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetHardwareIdAsync(vapixDevice, ct));
        }

        public async Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return new FirmwareVersion(await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetFirmwareVersionAsync(vapixDevice, ct)));
        }

        /// <summary>
        /// Overload for callers that already hold a VapixDevice, so no conversion step runs.
        /// </summary>
        public async Task<FirmwareVersion> GetFirmwareVersionAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            return new FirmwareVersion(await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetFirmwareVersionAsync(device, ct)));
        }

        /// <summary>
        /// Builds the VapixDevice synchronously from connection details and credentials, so no
        /// Device instance is required.
        /// </summary>
        public async Task<FirmwareVersion> GetFirmwareVersionAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);

            return new FirmwareVersion(await NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetFirmwareVersionAsync(vapixDevice, ct)));
        }

        /// <summary>
        /// Not async: the task from AwaitNvrRequestAsync is returned as is, so the serial string
        /// arrives only when the caller awaits it.
        /// </summary>
        public Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            return NvrClientCallsWrapper.AwaitNvrRequestAsync(infoClient.GetSerialAsync(vapixDevice, ct));
        }

    }
}
