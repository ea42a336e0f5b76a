/*
 * Brings an NVR's time zone and NTP server in line with this machine's time settings.
 * SetDateTimeAsync runs two steps in a fixed order. The first replaces the NVR's zone with a POSIX
 * string built from the local zone, unless the converter accepts the current one. The second
 * pushes the current time and then the configured NTP server, but only when the NVR's server fails
 * validation. Each step catches NvrException and only logs it, so a failure in the first step
 * still lets the second run. Exceptions of other types propagate to the caller.
 */
using Axis.Core.Logging;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Ntp;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Wrappers.Vapix.Nvr.DateAndTime;
using Common.OS;
using Common.SystemServices;
using System;
using System.Threading;
using System.Threading.Tasks;
using ITimeSource = System.ITimeSource;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrDateTimeInstallationService : INvrDateTimeInstallationService
    {
        private readonly INvrDateTimeClientWrapper nvrDateTimeClientWrapper;
        private readonly INvrNtpService nvrNtpService;
        private readonly ITimeSource timeSource;
        private readonly ITimeSettingsRegistryReader timeSettingsRegistryReader;
        private readonly IPosixTimeConverter posixTimeConverter;
        private readonly INtpValidator ntpValidator;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly INtpServerTimeRetriever ntpServerTimeRetriever;

        public NvrDateTimeInstallationService(
            INvrDateTimeClientWrapper nvrDateTimeClientWrapper,
            INvrNtpService nvrNtpService,
            ITimeSource timeSource,
            ITimeSettingsRegistryReader timeSettingsRegistryReader,
            IPosixTimeConverter posixTimeConverter,
            INtpValidator ntpValidator,
            INtpServerSetting ntpServerSetting,
            INtpServerTimeRetriever ntpServerTimeRetriever)
        {
            this.nvrDateTimeClientWrapper = nvrDateTimeClientWrapper;
            this.nvrNtpService = nvrNtpService;
            this.timeSource = timeSource;
            this.timeSettingsRegistryReader = timeSettingsRegistryReader;
            this.posixTimeConverter = posixTimeConverter;
            this.ntpValidator = ntpValidator;
            this.ntpServerSetting = ntpServerSetting;
            this.ntpServerTimeRetriever = ntpServerTimeRetriever;
        }

        public async Task SetDateTimeAsync(Device device, CancellationToken ct)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(device);

            // InstallTimeZoneAsync swallows NvrException, so the NTP step runs even if the zone
            // could not be read or written.
            await InstallTimeZoneAsync(device, ct);
            await ConfigureNtpServerAsync(device, ct);
        }

        private async Task InstallTimeZoneAsync(Device device, CancellationToken ct)
        {
            try
            {
                var timezone = await nvrDateTimeClientWrapper.GetTimeZoneAsync(device, ct);
                // If the converter accepts the NVR's zone string, nothing is written, so repeated
                // runs leave an already correct NVR untouched.
                if (posixTimeConverter.HasCorrectId(timezone))
                {
                    Log.Info($"NVR: Time zone for {device} already set, no changes.");
                    return;
                }

                Log.Info($"NVR: Time zone will be set for {device}");

                // This call has its own catch, so the catch below only sees failures from reading
                // the zone.
                await SetTimeZoneAndDstAsync(device, ct);
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to set the time zone on NVR {device}. {e}");
            }
        }

        private async Task ConfigureNtpServerAsync(Device device, CancellationToken ct)
        {
            try
            {
                var nvrNtpConfig = await nvrNtpService.GetNtpConfigurationAsync(device, ct);
                Log.Debug($"Current NTP server: {nvrNtpConfig.NtpAddress}.");

                // Only the address is validated; the default and custom flags of NvrNtpConfig are
                // not consulted here.
                if (ntpValidator.IsNtpServerValid(nvrNtpConfig.NtpAddress))
                {
                    Log.Info($"NVR {device} already uses Ntp server: " + nvrNtpConfig.NtpAddress +
                             ", no changes made.");
                    return;
                }

                // The configured NTP server's time is preferred. If TryGetNtpTimeAsync yields
                // null, the local clock from the time source is sent instead.
                var dateTime = await ntpServerTimeRetriever.TryGetNtpTimeAsync(this.ntpServerSetting.Value) ??
                               timeSource.GetLocalTime();
                Log.Info($"NVR: Set date and time {dateTime} for {device}.");
                // The date and the NTP server share one try block, so an NvrException here also
                // stops the NTP server from being set.
                await nvrDateTimeClientWrapper.SetDateTimeAsync(device, dateTime, ct);

                Log.Info($"NVR: Set NTP server {ntpServerSetting.Value} for {device}.");
                // This call completes only after the service's fixed post-write wait.
                await nvrNtpService.SetNtpServerAsync(device, ntpServerSetting.Value, ct);
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to set time and NTP server on NVR {device}. {e}");
            }
        }

        private async Task SetTimeZoneAndDstAsync(Device device, CancellationToken ct)
        {
            // DST is flagged only when the registry setting enables automatic adjustment and the
            // local zone has DST rules; a zone without DST gives false even with the setting on.
            bool observeDst = this.timeSettingsRegistryReader.IsAutomaticallyAdjustClockForDstEnabled() &&
                              this.timeSource.LocalTimeZoneInfo.SupportsDaylightSavingTime;
            // The POSIX string is built from the local zone together with the current UTC time.
            string posixDefinition = this.posixTimeConverter.CreatePosixString(this.timeSource.LocalTimeZoneInfo,
                this.timeSource.GetUtcTime());

            try
            {
                await this.nvrDateTimeClientWrapper.SetTimeZoneAndDaylightSavingAsync(
                    device: device,
                    timeZone: posixDefinition,
                    isDaylightSavingEnabled: observeDst,
                    ct: ct);
            }
            catch (NvrException e)
            {
                // Write failures are logged here, so they never reach InstallTimeZoneAsync's
                // catch.
                Log.Warn($"Failed to set Date/Time on NVR {device}. {e}.");
            }
        }
    }
}
