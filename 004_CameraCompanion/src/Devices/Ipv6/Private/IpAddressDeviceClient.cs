/*
 * Reads and changes IPv6, subnet and link-local address settings on a device through the parameter
 * client wrapper, each method sending a fixed parameter list from IpAddressDeviceClientConstants.
 * The subnet and IPv6 address lookups also convert the device to its VAPIX form and hand its
 * address, with the raw response, to the camera address parser. Error handling differs by method.
 * The support, status and enable calls log a VapixException and return a fallback. Disable and
 * subnet log and rethrow. The two link-local lookups swallow only timeouts and return an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Ipv6.Private
{
    using Properties = Axis.Vapix.Parameters.Properties;

    internal class IpAddressDeviceClient : IIpAddressDeviceClient
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly ICameraAddressParser cameraAddressParser;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public IpAddressDeviceClient(IParamClientWrapper paramClientWrapper, ICameraAddressParser cameraAddressParser, IToVapixDeviceConverter toVapixDeviceConverter)
        {

            this.paramClientWrapper = paramClientWrapper;
            this.cameraAddressParser = cameraAddressParser;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<bool> IsIpv6StorageSupportedAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                var response = await paramClientWrapper.GetParametersAsync(device, IpAddressDeviceClientConstants.IsIpv6SupportedParameters, ct);
                // Support is decided only from the network share IPv6 property in the response;
                // see IsIpv6NetworkShareSupported.
                return IsIpv6NetworkShareSupported(response);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to check if IPv6 storage is supported on {device}. {e}.");
            }

            // Reached only after a logged VapixException, so a failed query is reported the same
            // as an unsupported device.
            return false;
        }

        public async Task<Ipv6Status> GetIpv6StatusAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                var response = await paramClientWrapper.GetParametersAsync(device, IpAddressDeviceClientConstants.Ipv6StatusParameters, ct);
                // The indexer gives null when the device omits the Enabled parameter, and that
                // falls through to NotSupported.
                var statusValue = response[Network.IPv6.Enabled];

                if (statusValue != null)
                {
                    // Matching ignores case. "YES" gives SupportedAndEnabled and "No" gives
                    // SupportedAndDisabled. Any other text, such as an empty value, counts as
                    // NotSupported.
                    if (statusValue.EqualsIgnoreCase("yes"))
                    {
                        return Ipv6Status.SupportedAndEnabled;
                    }

                    if (statusValue.EqualsIgnoreCase("no"))
                    {
                        return Ipv6Status.SupportedAndDisabled;
                    }
                }

                return Ipv6Status.NotSupported;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to check the IPv6 storage status on {device}. {e}.");
            }

            // Unknown means the query itself failed, which separates it from a device that
            // answered without IPv6.
            return Ipv6Status.Unknown;
        }

        public async Task<bool> EnableIpv6StorageAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                Log.Info($"Enabling IPv6 on {device}.");
                await paramClientWrapper.SetParametersAsync(device, IpAddressDeviceClientConstants.EnableIpv6Parameters, ct);
                // True only means the set call finished without a VapixException; the new value is
                // not read back to confirm it.
                return true;
            }
            catch (VapixException e)
            {
                Log.Warn($"Unable to enable IPv6 storage on {device}. {e}.");
            }

            return false;
        }

        public async Task DisableIpv6StorageAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                Log.Info($"Disabling IPv6 on {device}.");
                await paramClientWrapper.SetParametersAsync(device, IpAddressDeviceClientConstants.DisableIpv6Parameters, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Unable to enable IPv6 storage on {device}. {e}.");
                // Rethrown, unlike the enable path, so callers of disable must handle the failure
                // themselves.
                throw;
            }
        }

        public async Task<string> GetSubnetMaskForIpAddressAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                var response = await paramClientWrapper.GetParametersAsync(device, IpAddressDeviceClientConstants.GetIpv4SubnetMaskParameters, ct);
                // The conversion runs after the parameter request, so a failed request throws
                // before any conversion happens.
                var vaDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                var deviceAddress = vaDevice.Address;
                // The mask is parsed from the response together with the device's own VAPIX
                // address, not from the response alone.
                var subnetMask = cameraAddressParser.ParseSubnetMask(deviceAddress, response);
                Log.Info($"Retrieved subnet information from {device}. Subnet: {subnetMask}.");
                return subnetMask;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to retrieve IPv4 subnet for device {device}. {e}.");
                throw;
            }
        }

        public async Task<string> GetIpv6AddressAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                // This request passes IpAddressRequestTimeout, unlike the subnet and status
                // requests, so a slow device can end in HttpTimeoutException.
                var response = await paramClientWrapper.GetParametersAsync(device, IpAddressDeviceClientConstants.GetIpv6AddressParameters, ct, IpAddressDeviceClientConstants.IpAddressRequestTimeout);
                var vaDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                var deviceAddress = vaDevice.Address;
                var ipv6Address = cameraAddressParser.ParseIpv6Address(deviceAddress, response);
                Log.Debug($"Retrieved IPv6 link local address from {device}. LLv6: {ipv6Address}.");
                return ipv6Address;
            }
            catch (HttpTimeoutException e)
            {
                // A timeout is logged and falls through to the empty-string result instead of
                // failing the caller; other VAPIX errors still propagate.
                Log.Warn($"Get IPv6 link local address request on {device}, timed out. {e}.");
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to retrieve IPv6 Link Local Address. {e}.");
                throw;
            }

            // Returned only after a timeout; an empty string is the caller's sign that no address
            // was obtained.
            return string.Empty;
        }

        public async Task<string> GetIpv4LinkLocalAddressAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                var response = await paramClientWrapper.GetParametersAsync(device, new List<string> { Network.ZeroConf.IPAddress }, ct, IpAddressDeviceClientConstants.IpAddressRequestTimeout);
                var ipv4Address = response[Network.ZeroConf.IPAddress]?.Split('/').FirstOrDefault() ?? string.Empty;
                Log.Info($"Retrieved IPv4 link local address from {device}. LLv4: '{ipv4Address}'");
                return ipv4Address;
            }
            catch (HttpTimeoutException e)
            {
                Log.Warn($"Get IPv4 link local address request on {device}, timed out. {e}.");
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to retrieve IPv4 Link Local Address. {e}.");
                throw;
            }

            // Reached only when the request timed out, matching the IPv6 lookup's fallback.
            return string.Empty;
        }

        private static bool IsIpv6NetworkShareSupported(System.Collections.Specialized.NameValueCollection response)
        {
            var ipv6 = response[Properties.NetworkShare.IPV6];
            // A device that omits the property is treated as lacking IPv6 network share support
            // rather than as an error.
            if (ipv6 == null)
            {
                return false;
            }

            return ipv6.EqualsIgnoreCase("yes");
        }
    }
}
