/*
 * Resolves a device's IP address from the address string in its cached connection info. If the
 * string is already an IP address it is returned directly. Otherwise it is treated as a host name
 * and resolved through DNS, and the resolver's string result must itself parse as an IP address.
 * Both caught kinds of resolver failure and an unparseable result surface as
 * IPAddressLookupException, so callers handle one exception type.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Common.Net;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.RemoteAccess.Installation.Private
{
    internal class IpAddressRetriever : IIpAddressRetriever
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IDnsAddressResolver dnsAddressResolver;

        public IpAddressRetriever(IDeviceConnectionInfoCache deviceConnectionInfoCache, IDnsAddressResolver dnsAddressResolver)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.dnsAddressResolver = dnsAddressResolver;
        }

        public async Task<IPAddress> GetDeviceIpAddressAsync(Device device)
        {
            var addressString = (await deviceConnectionInfoCache.GetAsync(device.SerialNumber)).Address;

            if (IPAddress.TryParse(addressString, out var devicePrivateIpAddress))
            {
                return devicePrivateIpAddress;
            }

            string ipResult;
            try
            {
                ipResult = await dnsAddressResolver.ResolveIPAddressAsync(addressString);
            }
            catch (DnsAddressResolveException exception)
            {
                throw new IPAddressLookupException($"Failed to resolve host name for {addressString} {exception}");
            }
            catch (InvalidOperationException exception)
            {
                throw new IPAddressLookupException($"Failed to resolve host name for {addressString} {exception}");
            }

            // The resolver returns a string, so a second parse is needed; a host name that
            // resolves to text that is not an address falls through to the throw below.
            if (IPAddress.TryParse(ipResult, out devicePrivateIpAddress))
            {
                return devicePrivateIpAddress;
            }

            throw new IPAddressLookupException("Failed to get device ip address: " + addressString);
        }
    }
}
