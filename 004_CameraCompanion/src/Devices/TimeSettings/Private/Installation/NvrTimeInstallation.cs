/*
 * Sets up a recorder's time zone and NTP server, and reports the outcome as a bool. The time zone
 * step and the NTP step run concurrently, and the overall result is true only when both return
 * true. The time zone is written only when the recorder's current zone string is missing or not
 * accepted by the POSIX converter. The local date and the configured NTP server are written only
 * when the recorder's current server fails validation. The date comes from the configured NTP
 * server when it answers, and otherwise from this PC's local clock.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.TimeSettings.Private.Ntp.Nvr;
using Common.Extensions;
using Common.OS;
using Common.SystemServices;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VapixException = Axis.Vapix.VapixException;

namespace CameraCompanion.Devices.TimeSettings.Private.Installation
{
    internal class NvrTimeInstallation : INvrTimeInstallation
    {
        private readonly INvrNtpService nvrNtpService;
        private readonly ITimeSource timeSource;
        private readonly ITimeSettingsRegistryReader timeSettingsRegistryReader;
        private readonly IPosixTimeConverter posixTimeConverter;
        private readonly INtpValidator ntpValidator;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly INtpServerTimeRetriever ntpServerTimeRetriever;
        private readonly INvrTimeZoneAndDayLightService nvrTimeZoneAndDayLightService;
        private readonly IDateTimeService dateTimeService;

        public NvrTimeInstallation(INvrNtpService nvrNtpService, ITimeSource timeSource,
            ITimeSettingsRegistryReader timeSettingsRegistryReader, IPosixTimeConverter posixTimeConverter,
            INtpValidator ntpValidator, INtpServerSetting ntpServerSetting,
            INtpServerTimeRetriever ntpServerTimeRetriever,
            INvrTimeZoneAndDayLightService nvrTimeZoneAndDayLightService,
            IDateTimeService dateTimeService)
        {
            this.nvrNtpService = nvrNtpService;
            this.timeSource = timeSource;
            this.timeSettingsRegistryReader = timeSettingsRegistryReader;
            this.posixTimeConverter = posixTimeConverter;
            this.ntpValidator = ntpValidator;
            this.ntpServerSetting = ntpServerSetting;
            this.ntpServerTimeRetriever = ntpServerTimeRetriever;
            this.nvrTimeZoneAndDayLightService = nvrTimeZoneAndDayLightService;
            this.dateTimeService = dateTimeService;
        }

        public async Task<bool> SetDateTimeAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // Both tasks start before either is awaited, so they run at the same time against the
            // same device. InstallTimeZoneAsync turns a VapixException into false, and
            // ConfigureNtpServerAsync turns a non-fatal read error into false.
            var result = await Task.WhenAll(
                InstallTimeZoneAsync(device, ct),
                ConfigureNtpServerAsync(device, ct));

            // True only if both steps returned true. For example, zone true and NTP false gives
            // false.
            return result.All(x => x);
        }

        private async Task<bool> InstallTimeZoneAsync(Device device, CancellationToken ct)
        {
            try
            {
                ClientResponse<string> getTimeZoneResult = await nvrTimeZoneAndDayLightService.GetTimeZoneAsync(device, ct);
                // A failed response and a rejected zone string both fall through to the write
                // below.
                if (getTimeZoneResult.TryGetResponse(out string timeZone) && posixTimeConverter.HasCorrectId(timeZone))
                {
                    Log.Info($"NVR: Time zone for {device} already set, no changes.");
                    return true;
                }

                Log.Info($"NVR: Time zone will be set for {device}");
                return await SetTimeZoneAndDstAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Could not install time zone for {device}. {e}.");
                return false;
            }
        }

        private async Task<bool> ConfigureNtpServerAsync(Device device, CancellationToken ct)
        {
            DeviceNtpConfig config;
            try
            {
                config = await nvrNtpService.GetNtpConfigurationAsync(device, ct);
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                // A failed read fails this step without writing to the recorder.
                return false;
            }

            Log.Debug($"Current NTP server: {config.CustomNtpAddress}.");

            // A server that already passes validation is kept, and the recorder's date is left
            // untouched as well.
            if (ntpValidator.IsNtpServerValid(config.CustomNtpAddress))
            {
                Log.Info($"NVR {device} already uses Ntp server: {config.CustomNtpAddress}, no changes made.");
                return true;
            }

            // The date is set before the server, and the server is still written when the date
            // fails. The step succeeds only if both writes succeed.
            bool setDateTimeResult = await SetLocalDateTimeAsync(device, ct);
            bool setNtpServerResult = await SetNtpServerAsync(device, ct);

            return setDateTimeResult && setNtpServerResult;
        }

        private async Task<bool> SetLocalDateTimeAsync(Device device, CancellationToken ct)
        {
            // If TryGetNtpTimeAsync yields null, the PC's local time is used instead.
            DateTime dateTime =
                await ntpServerTimeRetriever.TryGetNtpTimeAsync(ntpServerSetting.Value, ct) ?? timeSource.GetLocalTime();
            Log.Info($"NVR: Set date and time {dateTime} for {device}.");

            // The product type is fixed to ProductType.PritaRo for every recorder.
            bool result = await dateTimeService.SetDateTimeAsync(device, ProductType.PritaRo, dateTime, ct);
            if (!result)
            {
                Log.Warn($"Failed to set date and time on NVR {device}");
            }

            return result;
        }

        private async Task<bool> SetNtpServerAsync(Device device, CancellationToken ct)
        {
            Log.Info($"NVR: Set NTP server {ntpServerSetting.Value} for {device}.");

            bool result = await nvrNtpService.SetNtpServerAsync(device, ntpServerSetting.Value, ct);
            if (!result)
            {
                Log.Warn($"Failed to set NTP server on NVR {device}");
            }

            return result;
        }

        private async Task<bool> SetTimeZoneAndDstAsync(Device device, CancellationToken ct)
        {
            // This is the same DST rule the camera path uses: DST is on only when the registry
            // setting is on and the local zone observes DST.
            bool isDstEnabled = timeSettingsRegistryReader.IsAutomaticallyAdjustClockForDstEnabled() && timeSource.LocalTimeZoneInfo.SupportsDaylightSavingTime;
            string posixTimeZone = posixTimeConverter.CreatePosixString(timeSource.LocalTimeZoneInfo, timeSource.GetUtcTime());

            return await nvrTimeZoneAndDayLightService.SetTimeZoneAndDayLightSavingAsync(device, posixTimeZone, isDstEnabled, ct);
        }
    }
}
