/*
 * Brings an NVR's time zone and NTP server into line with this machine's clock and time settings.
 * SetDateTimeAsync runs two steps in order: installing the time zone, then configuring NTP. Each
 * step reads the NVR's current value first and writes only when that value is rejected. An
 * NvrException in either step is logged as a warning and swallowed, so a time zone failure does
 * not stop the NTP step. Exceptions of other types are not caught here.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.OS;
using Common.SystemServices;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    /// <inheritdoc/>
    internal class NvrDateTimeService : INvrDateTimeService
    {
        private readonly INvrDateTimeClient nvrDateTimeClient;
        private readonly Ntp.INvrNtpClient nvrNtpClient;
        private readonly ITimeSource timeSource;
        private readonly ITimeSettingsRegistryReader timeSettingsRegistryReader;
        private readonly IPosixTimeConverter posixTimeConverter;
        private readonly INtpValidator ntpValidator;

        private readonly INtpServerSetting ntpServerSetting;

        public NvrDateTimeService(INvrDateTimeClient nvrDateTimeClient,
                                  Ntp.INvrNtpClient nvrNtpClient,
                                  ITimeSource timeSource,
                                  ITimeSettingsRegistryReader timeSettingsRegistryReader,
                                  IPosixTimeConverter posixTimeConverter,
                                  INtpValidator ntpValidator,
                                  INtpServerSetting ntpServerSetting)
        {
            this.nvrDateTimeClient = nvrDateTimeClient;
            this.nvrNtpClient = nvrNtpClient;
            this.timeSource = timeSource;
            this.timeSettingsRegistryReader = timeSettingsRegistryReader;
            this.posixTimeConverter = posixTimeConverter;
            this.ntpValidator = ntpValidator;
            this.ntpServerSetting = ntpServerSetting;
        }

        public async Task SetDateTimeAsync(Device device, CancellationToken ct)
        {
            // The null check runs before any client call, so nothing is sent to an NVR for a null
            // device.
            Parameter.RequiresNotNull(device);

            // The time zone goes first. Because it catches its own NvrException, the NTP step
            // below still runs when it fails.
            await InstallTimeZoneAsync(device, ct);
            await ConfigureNtpServerAsync(device, ct);
        }

        private async Task InstallTimeZoneAsync(Device device, CancellationToken ct)
        {
            try
            {
                var dateTimeInfo = await nvrDateTimeClient.GetDateTimeAsync(device, ct);
                // If the converter accepts the time zone reported by the NVR, nothing is written.
                if (posixTimeConverter.HasCorrectId(dateTimeInfo.TimeZone))
                {
                    Log.Info($"NVR: Time zone for {device} already set, no changes.");
                    return;
                }
                Log.Info($"NVR: Time zone will be set for {device}");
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
                var ntpServer = await nvrNtpClient.GetNtpServerAsync(device, ct);
                // A server that passes validation returns early. The clock and the NTP server are
                // written only when the current server fails validation.
                if (ntpValidator.IsNtpServerValid(ntpServer))
                {
                    Log.Info($"NVR {device} already uses Ntp server: " +
                             $"{ntpServer}" +
                             $"no changes made.");
                    return;
                }
                // The local time is read once for the log and again for the call, so the logged
                // value can differ slightly from the one sent.
                Log.Info($"NVR: Set date and time {timeSource.GetLocalTime()} for {device}.");
                // The clock is set before the NTP server is changed.
                await nvrDateTimeClient.SetDateTimeAsync(device, timeSource.GetLocalTime(), ct);
                Log.Info($"NVR: Set NTP server {ntpServerSetting.Value} for {device}.");
                await nvrNtpClient.SetNtpServerAsync(device, ntpServerSetting.Value, ct);
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to set time and NTP server on NVR {device}. {e}");
            }
        }
        
        private async Task SetTimeZoneAndDstAsync(Device device, CancellationToken ct)
        {
            // This is true only if both hold. For example, a local zone without daylight saving
            // gives false even when the registry setting is enabled.
            bool automaticallyAdjustClockForDst = timeSettingsRegistryReader.IsAutomaticallyAdjustClockForDstEnabled() &&
                                                  timeSource.LocalTimeZoneInfo.SupportsDaylightSavingTime;
            // The POSIX string is built from the local zone at the current UTC time.
            string posixTimeZone = posixTimeConverter.CreatePosixString(timeSource.LocalTimeZoneInfo, timeSource.GetUtcTime());
            // An NvrException from this write is logged here. The catch in InstallTimeZoneAsync
            // therefore only sees failures from reading the NVR's current time zone.
            try
            {
                await nvrDateTimeClient.SetTimeZoneAndDaylightSavingAsync(device, posixTimeZone, automaticallyAdjustClockForDst, ct);
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to set Date/Time on NVR {device}. {e}.");
            }
        }
    }
}
