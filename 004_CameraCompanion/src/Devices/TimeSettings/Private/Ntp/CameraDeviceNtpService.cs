/*
 * Reads and writes a camera's NTP setup through VAPIX parameters. GetNtpSettingsAsync fetches the
 * configured server, the DHCP-provided volatile server and the DHCP flag in one call. It then
 * sorts the camera into default NTP (matching the INtpServerSetting value), custom NTP, or
 * neither, and checks for custom only when default is false. SetNtpServerAsync writes a static
 * server and turns DHCP off. Both methods catch only VapixException and turn it into a false or
 * empty result instead of throwing.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Parameters.Time;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal class CameraDeviceNtpService : ICameraDeviceNtpService
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly INtpServerSetting ntpServerSetting;
        /// <summary>
        /// These are the three parameter names GetNtpSettingsAsync reads together; every
        /// classification helper indexes the returned collection by these names.
        /// </summary>
        private readonly List<string> ntpServerParameters;

        public CameraDeviceNtpService(
            IParamClientWrapper paramClientWrapper,
            INtpServerSetting ntpServerSetting)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.ntpServerSetting = ntpServerSetting;

            ntpServerParameters = new List<string>
            {
                NTP.Server,
                NTP.VolatileServer,
                Time.ObtainFromDHCP
            };
        }

        public async Task<DeviceNtpConfig> GetNtpSettingsAsync(Device device, CancellationToken ct)
        {
            NameValueCollection ntpServerResult;
            try
            {
                ntpServerResult = await paramClientWrapper.GetParametersAsync(device, ntpServerParameters, ct);
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to get NTP setting for {device}. {ex}");
                // A failed read yields both flags false and an empty address, which looks much
                // like a camera with no NTP server.
                return new DeviceNtpConfig(false, false, string.Empty);
            }

            bool isUsingDefaultNtp = CheckIsUsingDefaultNtp(ntpServerResult);
            bool isUsingCustomNtp = false;
            string customNtpAddress = string.Empty;

            // Default wins: once the default check passes, the custom flag stays false and the
            // address stays empty even though a server is set.
            if (!isUsingDefaultNtp)
            {
                isUsingCustomNtp = CheckIsUsingCustomNtp(ntpServerResult);
                if (isUsingCustomNtp)
                {
                    customNtpAddress = GetCustomNtpAddress(ntpServerResult);
                }
            }

            Log.Info("Device {0}, is default NTP: {1}, is custom NTP: {2}, custom address: {3}",
                device, isUsingDefaultNtp, isUsingCustomNtp, customNtpAddress);
            return new DeviceNtpConfig(isUsingDefaultNtp, isUsingCustomNtp, customNtpAddress);
        }

        public async Task<bool> SetNtpServerAsync(Device device, string address, CancellationToken ct)
        {
            // ObtainFromDHCP is set to no along with the server, so the read helpers here then
            // take NTP.Server rather than the volatile server, and SyncSource is set to NTP.
            NameValueCollection parameters = new NameValueCollection
            {
                {NTP.Server, address},
                {Time.ObtainFromDHCP, "no"},
                {Time.SyncSource, "NTP"}
            };

            try
            {
                Log.Info($"Setting NTP address for device {device.SerialNumber} to {address}.");
                await paramClientWrapper.SetParametersAsync(device, parameters, ct);
                return true;
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to update NTP setting on: {device}. {ex}.");
                return false;
            }
        }

        private static string GetCustomNtpAddress(NameValueCollection ntpServerResult)
        {
            // With DHCP on and a usable volatile server, the server in use is the volatile one;
            // otherwise it is the configured one.
            return ntpServerResult[Time.ObtainFromDHCP] == "yes" &&
                   !string.IsNullOrEmpty(ntpServerResult[NTP.VolatileServer]) &&
                   ntpServerResult[NTP.VolatileServer] != "0.0.0.0"
                ? ntpServerResult[NTP.VolatileServer] 
                : ntpServerResult[NTP.Server];
        }

        private static bool CheckIsUsingCustomNtp(NameValueCollection ntpServerResult)
        {
            if (ntpServerResult[Time.ObtainFromDHCP] == "yes" &&
                !string.IsNullOrEmpty(ntpServerResult[NTP.VolatileServer]) &&
                ntpServerResult[NTP.VolatileServer] != "0.0.0.0")
            {
                return true;
            }

            if (!string.IsNullOrEmpty(ntpServerResult[NTP.Server]) &&
                ntpServerResult[NTP.Server] != "0.0.0.0")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this means Server equals the setting value, or DHCP
        /// is on and the volatile server equals it. Example: Server differs, DHCP is yes and the
        /// volatile server equals the setting, so the result is true.
        /// </summary>
        private bool CheckIsUsingDefaultNtp(NameValueCollection ntpServerResult)
        {
            return ntpServerResult[NTP.Server] == ntpServerSetting.Value ||
                   ntpServerResult[Time.ObtainFromDHCP] == "yes" &&
                   ntpServerResult[NTP.VolatileServer] == ntpServerSetting.Value;
        }
    }
}
