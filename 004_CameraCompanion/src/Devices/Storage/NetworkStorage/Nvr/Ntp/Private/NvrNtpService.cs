/*
 * Reads and writes an NVR's NTP server through the client wrapper. An address that is read back is
 * sorted into "default" or "custom" by comparing it with the configured NTP server setting, and
 * the result comes back as an NvrNtpConfig. Each write is followed by a fixed five-second wait
 * through the delay service before the task completes.
 */
using Axis.Core.Contracts;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ntp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Ntp.Private
{
    internal class NvrNtpService : INvrNtpService
    {
        private readonly INvrNtpClientWrapper nvrNtpClientWrapper;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly IDelayService delayService;
        /// <summary>
        /// Fixed pause after each NTP write; SetNtpServerAsync only completes after it has elapsed.
        /// </summary>
        private readonly TimeSpan postTimeDelay = TimeSpan.FromSeconds(5);

        public NvrNtpService(INvrNtpClientWrapper nvrNtpClientWrapper, INtpServerSetting ntpServerSetting,
            IDelayService delayService)
        {
            this.nvrNtpClientWrapper = nvrNtpClientWrapper;
            this.ntpServerSetting = ntpServerSetting;
            this.delayService = delayService;
        }

        public async Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(ntpAddress);

            await nvrNtpClientWrapper.SetNtpServerAsync(device, ntpAddress, ct);

            // Reached only if the wrapper call returned without throwing, so a failed write skips
            // the wait.
            await delayService.WaitAsync(postTimeDelay, ct);
        }

        public async Task<NvrNtpConfig> GetNtpConfigurationAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            string ntpAddress = await nvrNtpClientWrapper.GetNtpServerAsync(device, ct);

            return new NvrNtpConfig(
                isUsingDefaultNtp: IsUsingDefaultNtpServer(ntpAddress),
                isUsingCustomNtp: IsUsingCustomNtpServer(ntpAddress),
                ntpAddress: ntpAddress);
        }

        /// <summary>
        /// With setting "A": address "B" is custom, "A" is default, and a null or whitespace
        /// address is never custom. It is default only if it equals the setting value exactly.
        /// </summary>
        private bool IsUsingCustomNtpServer(string ntpAddress)
        {
            return !string.IsNullOrWhiteSpace(ntpAddress) &&
                   !IsUsingDefaultNtpServer(ntpAddress);
        }

        private bool IsUsingDefaultNtpServer(string ntpAddress)
        {
            // C# string == compares ordinally and case-sensitively, so an address that differs
            // from the setting only in letter case counts as custom.
            return ntpAddress == this.ntpServerSetting.Value;
        }
    }
}
