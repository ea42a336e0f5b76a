/*
 * Turns a device's cached connection address into an IPAddress. A literal address is parsed
 * directly; otherwise the host name goes through the DNS resolver, and the string it returns is
 * parsed in turn. Either resolver exception kind, or a result that still is not an address, is
 * rethrown as IPAddressLookupException.
 */
using Axis.Vapix;
using Axis.Vapix.Common.Net;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using System;
using System.Net;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class IpAddressRetriever : IIpAddressRetriever
    {
        private readonly IConnectionInfoCache connectionInfoCache;
        private readonly IDnsAddressResolver dnsAddressResolver;

        public IpAddressRetriever(IConnectionInfoCache connectionInfoCache, IDnsAddressResolver dnsAddressResolver)
        {
            this.connectionInfoCache = connectionInfoCache;
            this.dnsAddressResolver = dnsAddressResolver;
        }

        public async Task<IPAddress> GetDeviceIpAddressAsync(Device device)
        {
            string addressString = connectionInfoCache.GetConnectionInfo(device.SerialNumber).Address;

            IPAddress address;
            // An IPv4 or IPv6 literal parses here and skips DNS entirely; a host name falls
            // through to resolution.
            if (IPAddress.TryParse(addressString, out address))
            {
                return address;
            }

            string resolvedAddress;
            try
            {
                resolvedAddress = await dnsAddressResolver.ResolveIPAddressAsync(addressString);
            }
            catch (DnsAddressResolveException e)
            {
                // The caught exception is folded into the message text rather than passed as
                // InnerException, so it survives only as a string.
                throw new IPAddressLookupException($"Failed to resolve host name for {addressString} {e}");
            }
            catch (InvalidOperationException e)
            {
                throw new IPAddressLookupException($"Failed to resolve host name for {addressString} {e}");
            }

            // The resolver answers with a string, so it must be parsed again; a non-address answer
            // ends in the exception below.
            if (IPAddress.TryParse(resolvedAddress, out address))
            {
                return address;
            }

            throw new IPAddressLookupException($"Failed to get device ip address: {addressString}");
        }
    }
}
