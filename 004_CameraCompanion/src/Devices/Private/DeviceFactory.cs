/*
 * Builds device objects from a serial number and credentials through an injected provider
 * delegate. Before building, the async overload records how to reach the device in the connection
 * info cache. It reuses any entry already cached for that serial and otherwise creates one from
 * the given address and port. The synchronous overloads only build the device. The overload
 * without credentials uses the current user's credentials and requires the cache to already hold
 * connection info, which CreateAsync is one way to supply.
 */
using System.Net;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using Axis.Vapix;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Devices.Private
{
    internal class DeviceFactory : IDeviceFactory
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly ISecurityModeService securityModeService;
        private readonly INetworkCredentialsService networkCredentialsService;
        private readonly System.Func<string, NetworkCredential, Device> deviceProvider;

        public DeviceFactory(
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            INetworkCredentialsService networkCredentialsService,
            ISecurityModeService securityModeService,
            System.Func<string, NetworkCredential, Device> deviceProvider)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.securityModeService = securityModeService;
            this.deviceProvider = deviceProvider;
            this.networkCredentialsService = networkCredentialsService;
        }

        public async Task<Device> CreateAsync(string serialNumber, NetworkCredential credential, string address, uint port,
            string ipv6Address)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNull(credential);
            Parameter.RequiresNotNullOrWhiteSpace(address);

            DeviceConnectionInfo connectionInfo;

            // When info is already cached, the given address and port are ignored. Only the IPv6
            // address is replaced, and only by a non-blank value, so a blank argument keeps the
            // cached one.
            if (deviceConnectionInfoCache.HasConnectionInfo(serialNumber))
            {
                var connectionInfoTemplate = await deviceConnectionInfoCache.GetAsync(serialNumber);
                connectionInfo = connectionInfoTemplate.With(ipv6Address: !string.IsNullOrWhiteSpace(ipv6Address)
                    ? ipv6Address
                    : connectionInfoTemplate.Ipv6Address);
            }
            else
            {
                // New entries get a security mode derived from the port, with HTTPS marked as not
                // configured.
                var mode = securityModeService.CreateSecurityModeInfo(port, HttpsConfiguration.NotConfigured);
                connectionInfo = new DeviceConnectionInfo(serialNumber, address: address, securityModeInfo: mode,
                    ipv6Address: ipv6Address, externalDeviceInfo: null);
            }

            // Runs on both branches, so the cache holds the current IPv6 address before the device
            // is built.
            deviceConnectionInfoCache.AddOrUpdate(connectionInfo);

            return deviceProvider(serialNumber, credential);
        }

        public Device Create(string serialNumber, NetworkCredential credential)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNull(credential);

            return deviceProvider(serialNumber, credential);
        }

        public Device Create(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.Requires(deviceConnectionInfoCache.HasConnectionInfo(serialNumber));

            return deviceProvider(serialNumber, networkCredentialsService.GetCurrentUserCredentials());
        }
    }
}
