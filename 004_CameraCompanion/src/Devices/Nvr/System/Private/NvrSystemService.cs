/*
 * Reads system facts from a network video recorder: capabilities, hardware id, firmware version
 * and serial number. Each public method first asks the API service whether the disk-management or
 * basic-device-info API is present and uses it. Otherwise it falls back to the NVR info client.
 * Two overloads take connection info and credentials instead of a Device and convert them to a
 * device object for the basic-information client. On the disk-management path, storage capacity
 * comes from a disk listing and drops to 0 on known disk errors.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Vapix;
using Axis.Web.FirmwareLegacy;
using Common.Extensions;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Wrappers.Vapix;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation;
using CameraCompanion.Wrappers.Vapix.Disks;
using CameraCompanion.Wrappers.Vapix.Nvr.Info;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Nvr.System.Private
{
    internal sealed class NvrSystemService : INvrSystemService
    {
        /// <summary>
        /// Fixed device count reported for recorders that expose disk-management, since no device
        /// limit is read from the recorder on that path.
        /// </summary>
        private const int MaxDevicesRecordersUsingDiskCgi = 8;

        private readonly IApiService apiService;
        private readonly INvrInfoClientWrapper nvrInfoClientWrapper;
        private readonly IBasicDeviceInformationClientWrapper basicDeviceInformationClientWrapper;
        private readonly IDiskClientWrapper diskClientWrapper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrSystemService(IApiService apiService, INvrInfoClientWrapper nvrInfoClientWrapper, IBasicDeviceInformationClientWrapper basicDeviceInformationClientWrapper, IDiskClientWrapper diskClientWrapper, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.apiService = apiService;
            this.nvrInfoClientWrapper = nvrInfoClientWrapper;
            this.basicDeviceInformationClientWrapper = basicDeviceInformationClientWrapper;
            this.diskClientWrapper = diskClientWrapper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            // With disk-management present, the capabilities are assembled locally. The device
            // count is always 8, storage comes from GetStorageCapacityAsync and may be 0 when the
            // disk could not be read, and the third argument is true. Only without that API does
            // the NVR info client supply the capabilities.
            if (await this.apiService.IsApiAvailableAsync(device, "disk-management", ct).ConfigureAwait(false))
            {
                var storageCapacity = await GetStorageCapacityAsync(device, ct).ConfigureAwait(false);
                return new NvrCapabilitiesInfo(NvrSystemService.MaxDevicesRecordersUsingDiskCgi, storageCapacity, true);
            }

            return await this.nvrInfoClientWrapper.GetCapabilitiesAsync(device, ct).ConfigureAwait(false);
        }

        public async Task<HardwareId> GetHardwareIdAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            if (await this.apiService.IsApiAvailableAsync(device, "basic-device-info", ct).ConfigureAwait(false))
            {
                var informationData = await this.basicDeviceInformationClientWrapper.GetAllPropertiesAsync(device, ct).ConfigureAwait(false);
                // The basic information already carries a HardwareId, while the fallback returns a
                // raw value that is wrapped below.
                return informationData.HardwareId;
            }

            return new HardwareId(await this.nvrInfoClientWrapper.GetHardwareIdAsync(device, ct).ConfigureAwait(false));
        }

        public async Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            // On the basic-device-info path the version is built from the returned property, while
            // the fallback client returns a FirmwareVersion directly.
            if (await this.apiService.IsApiAvailableAsync(device, "basic-device-info", ct).ConfigureAwait(false))
            {
                var informationData = await this.basicDeviceInformationClientWrapper.GetAllPropertiesAsync(device, ct).ConfigureAwait(false);
                return new FirmwareVersion(informationData.FirmwareVersion);
            }

            return await this.nvrInfoClientWrapper.GetFirmwareVersionAsync(device, ct);
        }

        /// <summary>
        /// For a device known only by its connection info and credentials. The availability check
        /// runs against that pair, and the same pair is converted into a device object before basic
        /// information is queried.
        /// </summary>
        public async Task<FirmwareVersion> GetFirmwareVersionAsync(ConnectionInfo httpConnectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            httpConnectionInfo.RequiresNotNull(nameof(httpConnectionInfo));
            credentials.RequiresNotNull(nameof(credentials));

            if (await this.apiService.IsApiAvailableAsync(httpConnectionInfo, credentials, "basic-device-info", ct).ConfigureAwait(false))
            {
                var vapixDevice = this.toVapixDeviceConverter.ToVapixDevice(httpConnectionInfo, credentials);

                var informationData = await this.basicDeviceInformationClientWrapper.GetAllPropertiesAsync(vapixDevice, ct).ConfigureAwait(false);
                return new FirmwareVersion(informationData.FirmwareVersion);
            }

            return await this.nvrInfoClientWrapper.GetFirmwareVersionAsync(httpConnectionInfo, credentials, ct);
        }

        /// <summary>
        /// Follows the same probe-then-fallback path as the firmware overload above and returns the
        /// serial number as a string.
        /// </summary>
        public async Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            connectionInfo.RequiresNotNull(nameof(connectionInfo));
            credentials.RequiresNotNull(nameof(credentials));

            if (await this.apiService.IsApiAvailableAsync(connectionInfo, credentials, "basic-device-info", ct).ConfigureAwait(false))
            {
                var vapixDevice = this.toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
                var informationData = await this.basicDeviceInformationClientWrapper.GetAllPropertiesAsync(vapixDevice, ct).ConfigureAwait(false);
                return informationData.SerialNumber;
            }

            return await this.nvrInfoClientWrapper.GetSerialAsync(connectionInfo, credentials, ct);
        }

        /// <summary>
        /// Returns the size of the first disk whose Id is HDD_DISK, divided by 1024. It returns 0
        /// when that disk is missing or the listing fails with a DeviceDiskException or
        /// VapixException. Any other exception propagates.
        /// </summary>
        private async Task<int> GetStorageCapacityAsync(Device device, CancellationToken ct)
        {
            try
            {
                // The listing is always requested as a PritaRo product, whatever the device is.
                var disks = (await this.diskClientWrapper.ListDisksAsync(device, ProductType.PritaRo, ct).ConfigureAwait(false)).Where(d => d.Id == "HDD_DISK").ToReadOnlyList();
                if (disks.Count > 1)
                {
                    Log.Info($"{device} has more than one HDD disk. Using first disk to get storage capacity.");
                }

                var hddDisk = disks.FirstOrDefault();
                if (hddDisk != null)
                {
                    // The result is truncated toward zero: a TotalSize of 2,048,000 gives 2000,
                    // and anything below 1024 gives 0, the same value a failure returns.
                    return (int)(hddDisk.TotalSize / 1024);
                }
                else
                {
                    Log.Warn($"{"HDD_DISK"} disk missing on {device}.");
                }
            }
            catch (DeviceDiskException e)
            {
                Log.Warn($"Was unable to retrieve disk information for {device}. {e}.");
            }
            catch (VapixException e)
            {
                Log.Warn($"Was unable to retrieve disk information for {device}. {e}.");
            }

            // Reached after the missing-disk warning or either caught error, so callers cannot
            // tell a failure from a zero-sized disk.
            return 0;
        }
    }
}
