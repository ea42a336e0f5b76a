/*
 * Assembles the information shown for a recorder, starting either from a known recorder device or
 * from a camera. For a camera, it picks the first network share that matches the camera's
 * companion-recorder path and uses that share's address. The address is resolved and probed for
 * brand info, with a fallback to IPv4 rediscovery. Firmware, serial and hardware ID are then read,
 * a Device is built, and the recorder's connected devices are matched against known cameras. Any
 * WebException or NvrException thrown along the way becomes an inaccessible result, a null result
 * or a warning, depending on the entry point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Vapix.Shares;
using Axis.Web.Firmware;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;
using Common.Net;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    internal class NvrInfoRetriever : INvrInfoRetriever
    {
        public NvrInfoRetriever(
            INetworkShareService networkShareService,
            INvrInfoClient nvrInfoClient,
            INvrCredentialsService nvrCredentialsService,
            IDeviceBrandService deviceBrandService,
            INvrHostAddressResolver nvrHostAddressResolver,
            INvrDiscoveryClient nvrDiscoveryClient,
            ICameraService cameraService,
            INvrIdentifier nvrIdentifier,
            IConnectionInfoCache connectionInfoCache,
            INvrDiscoveryService nvrDiscoveryService,
            IDeviceFactory deviceFactory,
            ISecurityModeService securityModeService)
        {
            this.networkShareService = networkShareService;
            this.nvrInfoClient = nvrInfoClient;
            this.nvrCredentialsService = nvrCredentialsService;
            this.deviceBrandService = deviceBrandService;
            this.nvrHostAddressResolver = nvrHostAddressResolver;
            this.nvrDiscoveryClient = nvrDiscoveryClient;
            this.cameraService = cameraService;
            this.nvrIdentifier = nvrIdentifier;
            this.connectionInfoCache = connectionInfoCache;
            this.nvrDiscoveryService = nvrDiscoveryService;
            this.deviceFactory = deviceFactory;
            this.securityModeService = securityModeService;
        }

        /// <summary>
        /// The cached connection address is used, and the device's serial number is passed down so
        /// the serial lookup can be skipped. The method returns null when required info is missing
        /// or when a WebException or NvrException occurs. Any other exception propagates.
        /// </summary>
        public async Task<AccessibleWizardNvrInfo> TryGetWizardNvrInfoAsync(Device nvrDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            var connectionInfo = connectionInfoCache.GetConnectionInfo(nvrDevice);
            try
            {
                var basicInfo = await TryGetBasicNvrInfoAsync(connectionInfo.Address, nvrDevice.Credentials, ct, nvrDevice.SerialNumber);
                if (basicInfo != null)
                {
                    return new AccessibleWizardNvrInfo(basicInfo.ModelName, basicInfo.NvrDevice, basicInfo.Address,
                        basicInfo.FirmwareVersion, basicInfo.HardwareId, basicInfo.ConnectedDevices);
                }
            }
            catch (WebException webException)
            {
                Log.Warn($"Trying to get NVR info failed for {nvrDevice}. Error: {webException}");
            }
            catch (NvrException nvrException)
            {
                Log.Warn($"Trying to get NVR info failed for {nvrDevice}. Error: {nvrException}");
            }

            return null;
        }

        /// <summary>
        /// Returns null when no share matches the camera. A WebException from the lookup turns into
        /// an inaccessible result for the share's address, while an NvrException is handled one
        /// level down.
        /// </summary>
        public async Task<NvrInfoBase> GetNvrInfoAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var networkShares = await networkShareService.ListNetworkSharesAsync(camera.Device, ct);
            // Only the first share accepted by the identifier is used, even if several match.
            var nvrShare = networkShares.FirstOrDefault(s => nvrIdentifier.IsCompanionRecorderPath(s, camera.SerialNumber));
            if (nvrShare != null)
            {
                try
                {
                    return await GetNvrInfoAsync(nvrShare, ct);
                }
                catch (WebException webException)
                {
                    Log.Warn($"Failed to get NVR info for {nvrShare.Address}. Error: {webException}");
                    return new InaccessibleNvrInfo(nvrShare.Address);
                }
            }

            return null;
        }

        /// <summary>
        /// The current user's credentials are used here, not the camera's. An NvrException or a
        /// missing basic result yields an inaccessible record, and a WebException propagates to the
        /// camera overload.
        /// </summary>
        private async Task<NvrInfoBase> GetNvrInfoAsync(NetworkShare networkShare, CancellationToken ct)
        {
            var address = networkShare.Address;
            try
            {
                var credentials = nvrCredentialsService.GetCurrentUserCredentials();

                var basicInfo = await TryGetBasicNvrInfoAsync(address, credentials, ct);
                if (basicInfo == null)
                {
                    return new InaccessibleNvrInfo(address);
                }

                return new AccessibleDeviceNvrInfo(basicInfo.ModelName, basicInfo.ModelFullName, basicInfo.NvrDevice,
                    basicInfo.Address, basicInfo.FirmwareVersion, basicInfo.HardwareId, basicInfo.ConnectedDevices,
                    networkShare);
            }
            catch (NvrException exception)
            {
                Log.Warn(exception.Message);
                return new InaccessibleNvrInfo(address);
            }
        }

        /// <summary>
        /// Pairs the Device that will be used for later requests with the hardware ID, which is
        /// wrapped from its raw string.
        /// </summary>
        private class RequiredNvrInfo
        {
            public RequiredNvrInfo(Device device, string hardwareId)
            {
                this.Device = device;
                HardwareId = new HardwareId(hardwareId);
                Device = device;
            }

            public Device Device { get; }
            public HardwareId HardwareId { get; }
        }

        /// <summary>
        /// The steps run in order: resolve the host, fetch brand info, read the firmware on port
        /// 80, then gather the serial and hardware ID and build a Device. Only after that are the
        /// connected devices listed. Returns null only when the required info cannot be gathered.
        /// </summary>
        private async Task<BasicAccessibleNvrInfo> TryGetBasicNvrInfoAsync(string address, NetworkCredential credentials, CancellationToken ct,
            string serialNumber = null)
        {
            IReadOnlyCollection<NvrLocatedDevice> devicesConnectedToNvr = null;
            var resolvedAddress = await nvrHostAddressResolver.ResolveHostAsync(address);

            DeviceBrandInfo deviceBrandInfo;
            try
            {
                // The brand request is the first network contact, so an unreachable address fails
                // here before any other request is made.
                deviceBrandInfo = await deviceBrandService.GetBrandInfoAsync(resolvedAddress, ct);
            }
            catch (WebException)
            {
                // On failure the method tries to find an IPv4 address for the same recorder. If
                // one is found, the brand request is retried once against that address.
                resolvedAddress = await TryDiscoverIpv4AddressAsync(address);
                if (resolvedAddress == null)
                {
                    // The original WebException is rethrown when rediscovery yields nothing, which
                    // is the case for any address that is not IPv6 link-local.
                    throw;
                }

                Log.Info($"Discovered new IPV4 address: {resolvedAddress} for {address}");
                deviceBrandInfo = await deviceBrandService.GetBrandInfoAsync(resolvedAddress, ct);
            }
            
            // The firmware request goes to the resolved or rediscovered address on port 80.
            var nvrFirmwareVersion = await nvrInfoClient.GetFirmwareVersionAsync(resolvedAddress, 80, credentials, ct);

            // This port-80 security mode builds the connection info that the serial lookup and
            // device creation below depend on.
            var securityModeInfo = this.securityModeService.GetNvrSecurityModeInfo(80);
            
            var connectionInfo = new ConnectionInfo(resolvedAddress, securityModeInfo);

            var requiredNvrInfo =
                await
                    TryGetRequiredNvrInformationAsync(credentials, nvrFirmwareVersion, deviceBrandInfo, connectionInfo,
                            ct, serialNumber);
            if (requiredNvrInfo == null)
            {
                Log.Info($"Could not retrieve required NVR info on address {address}.");
                return null;
            }

            var device = requiredNvrInfo.Device;

            // Connected devices are queried with the final Device, which carries any serial and
            // port found by discovery.
            devicesConnectedToNvr = await nvrDiscoveryClient.GetConnectedDevicesAsync(device, ct);

            // The query is lazy, so it is evaluated against the camera list as it stands when the
            // result is enumerated. A camera is included when its SerialNumber equals some
            // connected device's MacAddress.
            var connectedDevices =
                cameraService.Devices.Where(d =>
                    devicesConnectedToNvr.Any(connected => connected.MacAddress == d.SerialNumber));

            return new BasicAccessibleNvrInfo(deviceBrandInfo.ProductShortName, deviceBrandInfo.ProductFullName,
                device, resolvedAddress,
                nvrFirmwareVersion, requiredNvrInfo.HardwareId, connectedDevices);
        }

        /// <summary>
        /// Only an IPv6 link-local address triggers a discovery lookup. Any other address returns
        /// null immediately.
        /// </summary>
        private async Task<string> TryDiscoverIpv4AddressAsync(string address)
        {
            if (!LinkLocalIdentifier.IsIpv6LinkLocalAddress(address))
            {
                return null;
            }

            var device = await this.nvrDiscoveryService.TryFindNvrDeviceAsync(address);
            return device?.Ipv4Address;
        }

        /// <summary>
        /// Produces the serial and hardware ID by one of two routes, then always builds the final
        /// Device from the serial, the credentials, the address and httpPort.
        /// </summary>
        private async Task<RequiredNvrInfo> TryGetRequiredNvrInformationAsync(NetworkCredential credentials,
            FirmwareVersion nvrFirmwareVersion, DeviceBrandInfo deviceBrandInfo, ConnectionInfo connectionInfo, CancellationToken ct, string serialNumber)
        {
            // Starts at 80 and changes only when discovery in the special branch reports a
            // different port.
            int httpPort = 80;
            string nvrSerialNumber;
            string nvrHardwareId;

            // When the firmware equals the lowest supported version constant and the product short
            // name matches this literal, no serial or hardware-ID request is sent. The hardware ID
            // is the fixed literal below.
            if (nvrFirmwareVersion == NvrS2108Constants.LowestSupportNvrFirmwareVersion &&
                deviceBrandInfo.ProductShortName == "ObbeVia Recorder")
            {
                nvrHardwareId = "719";

                nvrSerialNumber = serialNumber;
                // Without a caller-supplied serial, discovery by address supplies both the serial,
                // taken from the discovered identifier, and the port. If discovery finds nothing,
                // the method returns null and the caller logs it.
                if (string.IsNullOrEmpty(nvrSerialNumber))
                {
                    var discoveredDevice = await this.nvrDiscoveryService.TryFindNvrDeviceAsync(connectionInfo.Address);
                    if (discoveredDevice != null)
                    {
                        Log.Info($"Found NVR using address {connectionInfo}, {discoveredDevice.Identifier}.");
                        nvrSerialNumber = discoveredDevice.Identifier;
                        httpPort = discoveredDevice.Port;
                    }
                    else
                    {
                        return null;
                    }
                }
                
            }
            else
            {
                // A caller-supplied serial skips the network lookup. The Device built below is
                // used only for the hardware-ID request, which runs on port 80.
                nvrSerialNumber = serialNumber ??
                           await nvrInfoClient.GetSerialAsync(connectionInfo, credentials, ct);

                var securityModeInfo = securityModeService.GetNvrSecurityModeInfo(httpPort);

                var device = deviceFactory.Create(nvrSerialNumber, credentials, connectionInfo.Address, securityModeInfo);

                nvrHardwareId = await nvrInfoClient.GetHardwareIdAsync(device, ct);
            }

            // This Device is built again with httpPort, so a port found by discovery takes effect
            // here. For example, a discovered port of 8080 replaces 80.
            var newSecurityModeInfo = securityModeService.GetNvrSecurityModeInfo(httpPort);
                var newDevice = deviceFactory.Create(nvrSerialNumber, credentials, connectionInfo.Address, newSecurityModeInfo);

            return new RequiredNvrInfo(newDevice, nvrHardwareId);
        }

        /// <summary>
        /// Holds the shared result of TryGetBasicNvrInfoAsync, which each entry point then copies
        /// into its own public info type. The device, address, firmware version, hardware ID and
        /// connected devices are required. The model names are not checked.
        /// </summary>
        private class BasicAccessibleNvrInfo : NvrInfoBase
        {
            public BasicAccessibleNvrInfo(string modelName, string modelFullName, Device device, string address,
                FirmwareVersion firmwareVersion,
                HardwareId hardwareId, IEnumerable<Device> connectedDevices) : base(address)
            {
                Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
                Parameter.RequiresNotNull(device, nameof(device));
                Parameter.RequiresNotNull(hardwareId, nameof(hardwareId));
                Parameter.RequiresNotNull(connectedDevices, nameof(connectedDevices));
                Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));

                NvrDevice = device;
                FirmwareVersion = firmwareVersion;
                HardwareId = hardwareId;
                ModelName = modelName;
                ModelFullName = modelFullName;
                ConnectedDevices = connectedDevices;
            }

            public Device NvrDevice { get; }

            public string ModelName { get; }

            public string ModelFullName { get; }

            public FirmwareVersion FirmwareVersion { get; }

            public HardwareId HardwareId { get; }

            public IEnumerable<Device> ConnectedDevices { get; }
        }

        private readonly INetworkShareService networkShareService;
        private readonly INvrInfoClient nvrInfoClient;
        private readonly INvrCredentialsService nvrCredentialsService;
        private readonly IDeviceBrandService deviceBrandService;
        private readonly INvrHostAddressResolver nvrHostAddressResolver;
        private readonly INvrDiscoveryClient nvrDiscoveryClient;
        private readonly ICameraService cameraService;
        private readonly INvrIdentifier nvrIdentifier;
        private readonly IConnectionInfoCache connectionInfoCache;
        private readonly INvrDiscoveryService nvrDiscoveryService;
        private readonly IDeviceFactory deviceFactory;
        private readonly ISecurityModeService securityModeService;
    }
}
