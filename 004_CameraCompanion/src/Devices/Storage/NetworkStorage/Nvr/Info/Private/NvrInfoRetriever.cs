/*
 * Builds NVR information for the setup wizard and for network shares by probing a recorder over
 * the network. Both public entry points funnel into TryGetBasicNvrInfoAsync, which resolves the
 * host, reads brand and firmware data, works out the recorder's serial number and hardware id, and
 * collects its connected devices. After a warning is logged, connection failures become either
 * null or InaccessibleNvrInfo, depending on the entry point. As a side effect, a recorder that is
 * not yet a site device may be discovered, added as a non-camera device and the site synchronized,
 * serialized by one lock shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Vapix;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using Common.Net;
using CameraCompanion.NonCameraDevices;
using System.Threading;
using Axis.Core.Contracts;
using Axis.Core.Threading;
using CameraCompanion.Devices.Nvr.ConnectedDevices;
using CameraCompanion.Devices.Nvr.System;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.InternetSites.Models;
using HardwareId = Telvonex.Firmware.FirmwareInfo.HardwareId;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info.Private
{
    internal class NvrInfoRetriever : INvrInfoRetriever
    {
        private readonly INvrCredentialsService nvrCredentialsService;
        private readonly IDeviceBrandClient deviceBrandClient;
        private readonly INvrHostAddressResolver nvrHostAddressResolver;
        private readonly INetworkShareService networkShareService;
        private readonly INvrIdentifier nvrIdentifier;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INvrDiscoveryService nvrDiscoveryService;
        private readonly IDiscoveryService discoveryService;
        private readonly IDeviceFactory deviceFactory;
        private readonly ISecurityModeService securityModeService;
        private readonly CameraCompanion.Devices.Nvr.ConnectedDevices.INvrConnectedDevicesService nvrConnectedDevicesService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly INvrSystemService nvrSystemService;
        /// <summary>
        /// Discovery time limit used only when looking for a recorder that is missing from the
        /// site.
        /// </summary>
        private readonly TimeSpan nvrDiscoveryTimeout = TimeSpan.FromSeconds(8);
        /// <summary>
        /// Static, so the check-then-add in AddOldSiteNvrIfMissingAsync is serialized across all
        /// instances, not only within one.
        /// </summary>
        private static readonly AsyncLock AsyncLock = new AsyncLock();

        public NvrInfoRetriever(
            INetworkShareService networkShareService,
            INvrCredentialsService nvrCredentialsService,
            IDeviceBrandClient deviceBrandClient,
            INvrHostAddressResolver nvrHostAddressResolver,
            INvrIdentifier nvrIdentifier,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            INvrDiscoveryService nvrDiscoveryService,
            IDeviceFactory deviceFactory,
            ISecurityModeService securityModeService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IInternetSiteSyncService internetSiteSyncService,
            IDiscoveryService discoveryService,
            CameraCompanion.Devices.Nvr.ConnectedDevices.INvrConnectedDevicesService nvrConnectedDevicesService,
            INvrSystemService nvrSystemService)
        {
            this.networkShareService = networkShareService;
            this.nvrCredentialsService = nvrCredentialsService;
            this.deviceBrandClient = deviceBrandClient;
            this.nvrHostAddressResolver = nvrHostAddressResolver;
            this.nvrIdentifier = nvrIdentifier;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.nvrDiscoveryService = nvrDiscoveryService;
            this.deviceFactory = deviceFactory;
            this.securityModeService = securityModeService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.discoveryService = discoveryService;
            this.nvrConnectedDevicesService = nvrConnectedDevicesService;
            this.nvrSystemService = nvrSystemService;
        }

        /// <summary>
        /// Returns null instead of throwing when probing fails with a web, NVR or VAPIX exception;
        /// other exception types still propagate. Passing the device's serial number means a
        /// non-null serial skips the serial query, and a non-empty one skips discovery by address
        /// later on.
        /// </summary>
        public async Task<AccessibleWizardNvrInfo> TryGetWizardNvrInfoAsync(Device nvrDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            // The address, HTTP port and IPv6 address used for probing come from the cached
            // connection info, not from the Device object.
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(nvrDevice);

            try
            {
                var nvrInfo = await TryGetBasicNvrInfoAsync(connectionInfo, nvrDevice.Credentials, ct, nvrDevice.SerialNumber);
                // A null basic result also ends in the null return at the bottom.
                if (nvrInfo != null)
                {
                    return new AccessibleWizardNvrInfo(
                        nvrInfo.ModelName,
                        nvrInfo.NvrDevice,
                        nvrInfo.Address,
                        nvrInfo.FirmwareVersion,
                        nvrInfo.HardwareId,
                        nvrInfo.ConnectedDevices);
                }
            }
            catch (WebException wex)
            {
                Log.Warn($"Trying to get NVR info failed for {nvrDevice}. Error: {wex}");
            }
            catch (NvrException ne)
            {
                Log.Warn($"Trying to get NVR info failed for {nvrDevice}. Error: {ne}");
            }
            catch (VapixException ve)
            {
                Log.Warn($"Trying to get NVR info failed for {nvrDevice}. Error: {ve}");
            }

            return null;
        }

        /// <summary>
        /// Picks the first share on the device whose path the identifier accepts as the companion
        /// recorder for this device's serial number. With no such share the result is null. A
        /// WebException while probing that share yields InaccessibleNvrInfo for the share's
        /// address.
        /// </summary>
        public async Task<NvrInfoBase> GetNvrInfoAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var shares = await networkShareService.ListNetworkSharesAsync(device, ct);
            var share = shares.FirstOrDefault(s => nvrIdentifier.IsCompanionRecorderPath(s, device.SerialNumber));

            if (share != null)
            {
                try
                {
                    return await GetNvrInfoAsync(share, ct);
                }
                catch (WebException wex)
                {
                    Log.Warn($"Failed to get NVR info for {share.Address}. Error: {wex}");
                    return new InaccessibleNvrInfo(share.Address);
                }
            }

            return null;
        }

        /// <summary>
        /// Probes the share's host as the recorder, using the current user's NVR credentials and
        /// port 80 with HTTPS not configured. No serial number is passed, so
        /// TryGetRequiredNvrInformationAsync must discover or query it. NvrException and
        /// VapixException become InaccessibleNvrInfo here, while a WebException reaches the caller
        /// above.
        /// </summary>
        private async Task<NvrInfoBase> GetNvrInfoAsync(Axis.Vapix.Shares.NetworkShare networkShare, CancellationToken ct)
        {
            var address = networkShare.Address;

            try
            {
                var credentials = nvrCredentialsService.GetCurrentUserCredentials();
                var securityModeInfo = securityModeService.CreateSecurityModeInfo(80u, HttpsConfiguration.NotConfigured);
                var nvrConnectionInfo = new ConnectionInfo(address, securityModeInfo);
                var basicNvrInfo = await TryGetBasicNvrInfoAsync(nvrConnectionInfo, credentials, ct);

                // Null here means the recorder's serial could not be found by discovery, which is
                // reported as inaccessible rather than absent.
                if (basicNvrInfo == null)
                {
                    return new InaccessibleNvrInfo(address);
                }

                return new AccessibleDeviceNvrInfo(
                    basicNvrInfo.ModelName,
                    basicNvrInfo.ModelFullName,
                    basicNvrInfo.NvrDevice,
                    basicNvrInfo.Address,
                    basicNvrInfo.FirmwareVersion,
                    basicNvrInfo.HardwareId,
                    basicNvrInfo.ConnectedDevices,
                    networkShare);
            }
            catch (NvrException ne)
            {
                Log.Warn(ne.Message);
                return new InaccessibleNvrInfo(address);
            }
            catch (VapixException ve)
            {
                Log.Warn(ve.Message);
                return new InaccessibleNvrInfo(address);
            }
        }

        /// <summary>
        /// Steps: resolve the host, fetch brand info (with one retry on a discovered IPv4 address),
        /// read firmware, determine serial and hardware id, then list connected devices. The
        /// resolved address, not the original one, is used for every later call and is stored in
        /// the result.
        /// </summary>
        private async Task<BasicAccessibleNvrInfo> TryGetBasicNvrInfoAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct, string serialNumber = null)
        {
            var resolvedAddress = await nvrHostAddressResolver.ResolveHostAsync(connectionInfo.Address);

            DeviceBrandInfo deviceBrandInfo;
            try
            {
                deviceBrandInfo = await deviceBrandClient.GetBrandInfoAsync(resolvedAddress, ct);
            }
            catch (WebException)
            {
                // Only an IPv6 link-local address gets a second chance through discovery of an
                // IPv4 address. Otherwise the bare throw rethrows the original WebException with
                // its stack trace.
                resolvedAddress = await TryDiscoverIpv4AddressAsync(connectionInfo.Address);
                if (resolvedAddress == null)
                {
                    throw;
                }

                Log.Info($"Discovered new IPV4 address: {resolvedAddress} for {connectionInfo.Address}");
                // A failure on the discovered address is not caught here and propagates to the
                // caller.
                deviceBrandInfo = await deviceBrandClient.GetBrandInfoAsync(resolvedAddress, ct);
            }

            // Copies the connection info with the working address, so the firmware, serial and
            // hardware id requests reach the same host.
            var nvrConnectionInfo = connectionInfo.With(resolvedAddress);
            var nvrFirmwareVersion = await nvrSystemService.GetFirmwareVersionAsync(nvrConnectionInfo, credentials, ct);
            var requiredNvrInfo = await TryGetRequiredNvrInformationAsync(
                credentials, 
                nvrFirmwareVersion, 
                deviceBrandInfo, 
                nvrConnectionInfo, 
                ct,
                serialNumber);

            if (requiredNvrInfo == null)
            {
                Log.Info($"Could not retrieve required NVR info on {nvrConnectionInfo}.");
                return null;
            }

            var nvrDevice = requiredNvrInfo.Device;
            // Connected devices are looked up for the Device built from the recorder's serial
            // number.
            var connectedDevices = await nvrConnectedDevicesService.GetDevicesAsync(nvrDevice, ct);

            return new BasicAccessibleNvrInfo(
                deviceBrandInfo.ProductShortName,
                deviceBrandInfo.ProductFullName,
                nvrDevice,
                resolvedAddress,
                nvrFirmwareVersion,
                requiredNvrInfo.HardwareId,
                connectedDevices);
        }

        /// <summary>
        /// Returns null for any address that is not IPv6 link-local, and also when discovery finds
        /// no recorder or the recorder has no IPv4 address.
        /// </summary>
        private async Task<string> TryDiscoverIpv4AddressAsync(string address)
        {
            if (!LinkLocalIdentifier.IsIpv6LinkLocalAddress(address))
            {
                return null;
            }

            var discoveredDevice = await nvrDiscoveryService.TryFindNvrDeviceAsync(address);
            return discoveredDevice?.Ipv4Address;
        }

        /// <summary>
        /// Determines the recorder's serial number and hardware id, builds its Device, then makes
        /// sure the recorder is registered with the site. Returns null only when the first branch
        /// needs a serial and discovery cannot find the recorder.
        /// </summary>
        private async Task<RequiredNvrInfo> TryGetRequiredNvrInformationAsync(
            NetworkCredential credentials, 
            Axis.Web.FirmwareLegacy.FirmwareVersion nvrFirmwareVersion,
            DeviceBrandInfo deviceBrandInfo, 
            ConnectionInfo connectionInfo, 
            CancellationToken ct,
            string serialNumber)
        {
            string ipv6Address = null;
            // Port 80 and no IPv6 override are the defaults; only discovery in the first branch
            // replaces them.
            uint httpPort = 80;
            Device device;
            string nvrSerialNumber;
            string nvrHardwareId;

            // A recorder on exactly the lowest supported firmware with this product short name
            // gets a fixed hardware id instead of a query, and its serial comes from the caller or
            // from discovery by address.
            if (nvrFirmwareVersion == NvrS2108Constants.LowestSupportNvrFirmwareVersion
                && deviceBrandInfo.ProductShortName == "ObbeVia Recorder")
            {
                nvrHardwareId = "719";
                nvrSerialNumber = serialNumber;
                // An empty serial counts as missing here, unlike the null-only check in the other
                // branch.
                if (string.IsNullOrEmpty(nvrSerialNumber))
                {
                    var discoveredDevice = await nvrDiscoveryService.TryFindNvrDeviceAsync(connectionInfo.Address);
                    if (discoveredDevice != null)
                    {
                        Log.Info($"Found NVR using address {connectionInfo}, {discoveredDevice.Identifier}.");
                        nvrSerialNumber = discoveredDevice.Identifier;
                        httpPort = discoveredDevice.Port;
                        ipv6Address = discoveredDevice.Ipv6Address;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                // This Device is built with the connection's own HTTP port and serves only to ask
                // the recorder for its hardware id; the assignment below replaces it.
                nvrSerialNumber = serialNumber ?? await nvrSystemService.GetSerialAsync(connectionInfo, credentials, ct);
                device = await deviceFactory.CreateAsync(nvrSerialNumber, credentials, connectionInfo.Address, connectionInfo.SecurityModeInfo.HttpPort, connectionInfo.Ipv6Address);
                var hardwareId = await nvrSystemService.GetHardwareIdAsync(device, ct);
                nvrHardwareId = hardwareId.ToString();
            }
            
            // The returned Device uses httpPort, which stays 80 unless discovery set it, and the
            // discovered IPv6 address when there is one, else the connection's.
            device = await deviceFactory.CreateAsync(nvrSerialNumber, credentials, connectionInfo.Address, httpPort, ipv6Address ?? connectionInfo.Ipv6Address);
            // Runs on every successful lookup, so each retrieval may trigger discovery and a site
            // sync while the recorder is still missing from the site.
            await AddOldSiteNvrIfMissingAsync(nvrSerialNumber);

            return new RequiredNvrInfo(device, nvrHardwareId);
        }

        /// <summary>
        /// The membership check, discovery and add all happen under the shared lock, so two
        /// concurrent retrievals cannot both add the same recorder. CancellationToken.None is used
        /// throughout, so the 8-second timeout is the only limit on discovery. If nothing is found
        /// within it, the site is left unchanged.
        /// </summary>
        private async Task AddOldSiteNvrIfMissingAsync(string nvrSerialNumber)
        {
            using (await AsyncLock.LockAsync(CancellationToken.None))
            {
                if (nonCameraDeviceSettingService.TryGetDevice(nvrSerialNumber, out var nonCameraDevice))
                {
                    return;
                }

                var discoveredDevice = await discoveryService.TryFindDeviceAsync(nvrSerialNumber, CancellationToken.None, nvrDiscoveryTimeout);
                if (discoveredDevice != null)
                {
                    // The security mode info uses the discovered port, with 443 and the Http
                    // policy fixed.
                    var securityModeInfo = new CameraCompanion.SecurityMode.SecurityModeInfo(discoveredDevice.Port, 443u, CameraCompanion.SecurityMode.SecurityModePolicies.Http);
                    Log.Info($"Found NVR {nvrSerialNumber} not in site. Adding to site.");
                    // The recorder is stored under its serial number with the discovered name and
                    // its IPv4 and IPv6 addresses.
                    nonCameraDeviceSettingService.AddOrUpdate(new[] {
                        new NonCameraDevices.NonCameraDevice(
                            discoveredDevice.Name,
                            new DeviceConnectionInfo(nvrSerialNumber, discoveredDevice.Ipv4Address, securityModeInfo, discoveredDevice.Ipv6Address, null),
                            ProductType.PritaRo) });
                    
                    // Synchronization runs inside the lock, so concurrent callers wait for it
                    // before making their own membership check.
                    await internetSiteSyncService.SynchronizeCurrentSiteAsync(true, CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Pairs the final Device with its hardware id, converting the string form into a
        /// HardwareId.
        /// </summary>
        private class RequiredNvrInfo
        {
            public RequiredNvrInfo(Device device, string hardwareId)
            {
                Device = device;
                HardwareId = new HardwareId(hardwareId);
            }

            public Device Device { get; }
            public HardwareId HardwareId { get; }
        }

        /// <summary>
        /// Intermediate result shared by both public paths, which copy its fields into their own
        /// info types. Firmware, device, hardware id, connected devices and a non-blank address are
        /// required, while the model names may be null.
        /// </summary>
        private class BasicAccessibleNvrInfo : NvrInfoBase
        {
            public BasicAccessibleNvrInfo(
                string modelName,
                string modelFullName,
                Device device,
                string address, 
                Axis.Web.FirmwareLegacy.FirmwareVersion firmwareVersion, 
                HardwareId hardwareId,
                IEnumerable<DirectlyConnectedDevice> connectedDevices) : base(address)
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
            public Axis.Web.FirmwareLegacy.FirmwareVersion FirmwareVersion { get; }
            public HardwareId HardwareId { get; }
            public IEnumerable<DirectlyConnectedDevice> ConnectedDevices { get; }
        }
    }
}
