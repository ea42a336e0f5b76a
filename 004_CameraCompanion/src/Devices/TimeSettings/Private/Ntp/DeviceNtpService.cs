/*
 * Reads and writes a device's NTP settings through the parameter client. Reading fetches the
 * stored server, the volatile server and the DHCP flag in one request. The result is classified as
 * the default server (matching the configured setting), a custom server with its effective
 * address, or neither. A failed read yields an all-false config with an empty address. Writing
 * sets the server, turns DHCP off and selects NTP as the sync source, and reports success as a
 * bool.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    using Parameters = Axis.Vapix.Parameters.Time;
    internal class DeviceNtpService : IDeviceNtpService
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly INtpServerSetting ntpServerSetting;
        /// <summary>
        /// The three parameter names are fetched together in one GetParametersAsync call.
        /// </summary>
        private readonly List<string> ntpServerParameters;

        public DeviceNtpService(IParamClientWrapper paramClientWrapper, INtpServerSetting ntpServerSetting)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.ntpServerSetting = ntpServerSetting;
            ntpServerParameters = new List<string> { Parameters.Time.NTP.Server, Parameters.Time.NTP.VolatileServer, Parameters.Time.ObtainFromDHCP };
        }

        /// <summary>
        /// The default check runs first. A device on the default server therefore reports
        /// isCustomNtp false and an empty custom address, even though its server is non-empty.
        /// </summary>
        public async Task<DeviceNtpConfig> GetNtpSettingsAsync(Device device, CancellationToken ct)
        {
            NameValueCollection ntpServerResult;
            try
            {
                ntpServerResult = await paramClientWrapper.GetParametersAsync(device, ntpServerParameters, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to get NTP setting for {device}. {e}");
                // Only a VapixException is caught. The returned config looks the same as a device
                // with no NTP configured.
                return new DeviceNtpConfig(false, false, string.Empty);
            }

            bool isDefaultNtp = CheckIsUsingDefaultNtp(ntpServerResult);

            bool isCustomNtp = false;
            var customNtp = string.Empty;
            if (!isDefaultNtp)
            {
                isCustomNtp = CheckIsUsingCustomNtp(ntpServerResult);
                if (isCustomNtp)
                {
                    customNtp = GetCustomNtpAddress(ntpServerResult);
                }
            }

            Log.Info("Device {0}, is default NTP: {1}, is custom NTP: {2}, custom address: {3}", device, isDefaultNtp, isCustomNtp, customNtp);
            return new DeviceNtpConfig(isDefaultNtp, isCustomNtp, customNtp);
        }

        public async Task<bool> SetNtpServerAsync(Device device, string address, CancellationToken ct)
        {
            // The server address, DHCP off and sync source NTP are sent in a single set request.
            var parameters = new NameValueCollection
                                        {
                                            { Parameters.Time.NTP.Server, address },
                                            { Parameters.Time.ObtainFromDHCP, "no" },
                                            { Parameters.Time.SyncSource, "NTP" }
                                        };

            try
            {
                Log.Info($"Setting NTP address for device {device.SerialNumber} to {address}.");
                await paramClientWrapper.SetParametersAsync(device, parameters, ct);
                // Returns true only when the set call completes without a VapixException. Other
                // exceptions propagate.
                return true;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to update NTP setting on: {device}. {e}.");
                return false;
            }
        }

        /// <summary>
        /// With DHCP on and a usable volatile server, the volatile server is the address in effect,
        /// so it is reported instead of the stored one.
        /// </summary>
        private static string GetCustomNtpAddress(NameValueCollection ntpServerResult)
        {
            if (ntpServerResult[Parameters.Time.ObtainFromDHCP] == "yes" &&
                !string.IsNullOrEmpty(ntpServerResult[Parameters.Time.NTP.VolatileServer]) &&
                ntpServerResult[Parameters.Time.NTP.VolatileServer] != "0.0.0.0")
            {
                return ntpServerResult[Parameters.Time.NTP.VolatileServer];
            }

            return ntpServerResult[Parameters.Time.NTP.Server];
        }

        private static bool CheckIsUsingCustomNtp(NameValueCollection ntpServerResult)
        {
            if (ntpServerResult[Parameters.Time.ObtainFromDHCP] == "yes" &&
                !string.IsNullOrEmpty(ntpServerResult[Parameters.Time.NTP.VolatileServer]) &&
                ntpServerResult[Parameters.Time.NTP.VolatileServer] != "0.0.0.0")
            {
                return true;
            }

            if (!string.IsNullOrEmpty(ntpServerResult[Parameters.Time.NTP.Server]) &&
                ntpServerResult[Parameters.Time.NTP.Server] != "0.0.0.0")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The comparisons use ordinal string equality. A missing parameter reads as null from the
        /// collection, so it matches only a null setting value. The volatile server is compared
        /// only when DHCP is "yes".
        /// </summary>
        private bool CheckIsUsingDefaultNtp(NameValueCollection ntpServerResult)
        {
            return ntpServerResult[Parameters.Time.NTP.Server] == ntpServerSetting.Value ||
                   (ntpServerResult[Parameters.Time.ObtainFromDHCP] == "yes" &&
                    ntpServerResult[Parameters.Time.NTP.VolatileServer] == ntpServerSetting.Value);
        }
    }
}
