/*
 * Detects and reads a device's HTTP/HTTPS security mode through VAPIX parameters.
 * GetSecurityModePolicyAsync probes one parameter over HTTPS with empty credentials and picks
 * Https or Http from how the call ends. GetSecurityModeInfoAsync reads the HTTP port, the HTTPS
 * port and the admin group policy. It then passes the response to ParseSecurityModeInfo, which
 * either builds a SecurityModeInfo or throws VapixProtocolException.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Param;
using Parameters = Axis.Vapix.Parameters;
using CameraCompanion.Devices.DeviceConnection;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.SecurityMode.Private
{
    internal class SecurityModeDeviceClient : ISecurityModeDeviceClient
    {
        /// <summary>
        /// Policy value meaning both protocols are allowed; ParsePolicy compares the admin group
        /// policy parameter against it.
        /// </summary>
        private const string Both = "both";

        private readonly Wrappers.Vapix.Param.IParamClientWrapper paramClientWrapper;
        private readonly IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory;

        public SecurityModeDeviceClient(Wrappers.Vapix.Param.IParamClientWrapper paramClientWrapper, IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.vapixDeviceForSecurityModeFactory = vapixDeviceForSecurityModeFactory;
        }

        public IReadOnlyList<string> GetRequiredParametersList()
        {
            // These are the parameters ParseSecurityModeInfo expects to find in a response.
            return SecurityModeClientConstants.GetHttpsInfoParameters;
        }

        public async Task<SecurityModePolicies> GetSecurityModePolicyAsync(string address, uint httpsPort, CancellationToken ct, UserGroup userGroup = UserGroup.Unknown)
        {
            address.RequiresNotNullOrWhiteSpace(nameof(address));
            // The HTTP port 80 only fills the connection info; the probe is made on the HTTPS
            // device created from it, using httpsPort.
            var deviceConnectionInfo = new ConnectionInfo(address, new SecurityModeInfo(80, httpsPort, SecurityModePolicies.Https));

            // Empty credentials are used because the probe only has to learn whether the device
            // answers over HTTPS.
            var vapixDevice = vapixDeviceForSecurityModeFactory.CreateHttpsVapixDevice(deviceConnectionInfo, new NetworkCredential());
            try
            {
                await paramClientWrapper.GetParametersAsync(vapixDevice, SecurityModeClientConstants.GetCheckSecurityModeParameters, ct, userGroup);
                return SecurityModePolicies.Https;
            }
            catch (InvalidCredentialsException)
            {
                // A credentials rejection still shows the device answered over HTTPS, so it counts
                // as Https.
                Log.Debug($"Device with address {address} responded on HTTPS call.");
                return SecurityModePolicies.Https;
            }
            catch (OperationCanceledException)
            {
                // Cancellation, whether it comes from a timeout or from ct, is not rethrown; the
                // method falls back to Http.
                Log.Info($"Check HTTPS security mode call timed out for device with address {address}. Use HTTP.");
            }
            catch (VapixException exception)
            {
                Log.Debug($"Check HTTPS security mode call failed to address {address}. Use HTTP. {exception}.");
            }
            // Any outcome other than a successful read or a credentials rejection ends here and
            // reports HTTP.
            return SecurityModePolicies.Http;
        }

        public async Task<SecurityModeInfo> GetSecurityModeInfoAsync(VapixDevice vapixDevice, CancellationToken ct, UserGroup userGroup = UserGroup.Unknown)
        {
            vapixDevice.RequiresNotNull(nameof(vapixDevice));

            var response = await paramClientWrapper.GetParametersAsync(vapixDevice, SecurityModeClientConstants.GetHttpsInfoParameters, ct, userGroup);

            return ParseSecurityModeInfo(response, vapixDevice);
        }

        public SecurityModeInfo ParseSecurityModeInfo(NameValueCollection response, VapixDevice vapixDevice)
        {
            response.RequiresNotNull(nameof(response));
            vapixDevice.RequiresNotNull(nameof(vapixDevice));

            // The NameValueCollection indexer returns null for a missing key, and TryParse of null
            // is false, so an absent port throws just as a non-numeric one does.
            if (!uint.TryParse(response[Parameters.System.BoaPort], out var boaPort))
            {
                throw new VapixProtocolException($"Failed to get HTTP info from {vapixDevice}.");
            }

            if (!uint.TryParse(response[Parameters.HTTPS.Port], out var boaPortHttps))
            {
                throw new VapixProtocolException($"Failed to get HTTPS info from {vapixDevice}.");
            }

            // Only the admin group's policy decides the security mode.
            var securityModePolicies = ParsePolicy(Axis.Vapix.Parameters.System.BoaGroupPolicy.admin, response);

            return new SecurityModeInfo(boaPort, boaPortHttps, securityModePolicies);
        }

        private static SecurityModePolicies ParsePolicy(string key, NameValueCollection response)
        {
            // The match is exact and case-sensitive: "both" yields Http | Https, while "HTTPS" or
            // a missing key (null) falls to the default case and throws.
            switch (response[key])
            {
                case Both:
                    return SecurityModePolicies.Http | SecurityModePolicies.Https;
                case "https":
                    return SecurityModePolicies.Https;
                case "http":
                    return SecurityModePolicies.Http;
                default:
                    throw new VapixProtocolException("Failed to parse security mode policy.");
            }
        }
    }
}
