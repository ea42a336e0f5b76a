/*
 * Reads and writes an NVR's NTP server through one of two client paths. When the device reports
 * the ntp API, the NTP client wrapper is used, and otherwise the NVR-specific wrapper is. A write
 * configures a single static server and then waits a fixed five seconds before reporting success.
 * A read reduces the device's state to one address and classifies it against the INtpServerSetting
 * value. Writes turn non-fatal exceptions into false, whereas reads log and rethrow them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Ntp;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.TimeSettings.Private.Ntp.Wrappers;
using CameraCompanion.Common.Delay;
using Common.Extensions;
using CameraCompanion.Wrappers.Vapix.Nvr.Ntp;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp.Nvr
{
    internal class NvrNtpService : INvrNtpService
    {
        private readonly IApiService apiService;
        private readonly INtpClientWrapper ntpClientWrapper;
        private readonly INvrNtpClientWrapper nvrNtpClientWrapper;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly IDelayService delayService;

        /// <summary>
        /// This fixed wait follows every successful write and is passed to IDelayService with the
        /// caller's token, so SetNtpServerAsync takes at least this long to return true.
        /// </summary>
        private readonly TimeSpan postTimeDelay = TimeSpan.FromSeconds(5);

        public NvrNtpService(
            IApiService apiService,
            INtpClientWrapper ntpClientWrapper,
            INvrNtpClientWrapper nvrNtpClientWrapper,
            INtpServerSetting ntpServerSetting,
            IDelayService delayService)
        {
            this.apiService = apiService;
            this.ntpClientWrapper = ntpClientWrapper;
            this.nvrNtpClientWrapper = nvrNtpClientWrapper;
            this.ntpServerSetting = ntpServerSetting;
            this.delayService = delayService;
        }

        public async Task<bool> SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(ntpAddress, nameof(ntpAddress));

            try
            {
                if (await apiService.IsApiAvailableAsync(device, "ntp", ct).ConfigureAwait(false))
                {
                    // Enables the client with a static source and a one-element server list
                    // holding ntpAddress.
                    await ntpClientWrapper.SetNtpClientConfigurationAsync(device, enabled: true,
                        NtpServersSource.Static, new[] { ntpAddress }.ToReadOnlyList(), ct);
                }
                else
                {
                    await nvrNtpClientWrapper.SetNtpServerAsync(device, ntpAddress, ct);
                }

                await delayService.WaitAsync(postTimeDelay, ct);
                return true;
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to set NTP server on {device}. {ex}.");
                return false;
            }
        }

        public async Task<DeviceNtpConfig> GetNtpConfigurationAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            try
            {
                string ntpAddress;

                if (await apiService.IsApiAvailableAsync(device, "ntp", ct).ConfigureAwait(false))
                {
                    var ntpClientInfo = await ntpClientWrapper.GetNtpInfoAsync(device, ct);
                    ntpAddress = GetNtpAddressInUse(ntpClientInfo);
                }
                else
                {
                    ntpAddress = await nvrNtpClientWrapper.GetNtpServerAsync(device, ct);
                }

                // customNtpAddress carries the address even when it is the default one. It may be
                // null when nothing is in use, and then both flags are false as long as the
                // setting value is non-null.
                return new DeviceNtpConfig(
                    isUsingDefaultNtp: IsUsingDefaultNtpServer(ntpAddress),
                    isUsingCustomNtp: IsUsingCustomNtpServer(ntpAddress),
                    customNtpAddress: ntpAddress);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to get NTP setting for {device}. {ex}");
                // Passed on so callers can tell a failed read from a device with no server configured.
                throw;
            }
        }

        /// <summary>
        /// Returns null when the client is disabled. With static servers it prefers the default
        /// server if listed, else the first one: static [a, b] with setting b gives b, with setting
        /// c gives a, and an empty list gives null. With any other source it returns only an
        /// advertised server equal to the setting value, so a differing advertised server yields
        /// null.
        /// </summary>
        private string GetNtpAddressInUse(NtpClientInfo ntpClientInfo)
        {
            if (!ntpClientInfo.Enabled)
            {
                return null;
            }

            if (ntpClientInfo.ServersSource == NtpServersSource.Static)
            {
                return ntpClientInfo.StaticServers.FirstOrDefault(server => server == ntpServerSetting.Value) ??
                       ntpClientInfo.StaticServers.FirstOrDefault();
            }

            return ntpClientInfo.AdvertisedServers.FirstOrDefault(server => server == ntpServerSetting.Value);
        }

        /// <summary>
        /// Null or whitespace-only addresses are never custom, and the default address never counts
        /// as custom.
        /// </summary>
        private bool IsUsingCustomNtpServer(string ntpAddress)
        {
            return !string.IsNullOrWhiteSpace(ntpAddress) && !IsUsingDefaultNtpServer(ntpAddress);
        }

        private bool IsUsingDefaultNtpServer(string ntpAddress)
        {
            return ntpAddress == ntpServerSetting.Value;
        }
    }
}
