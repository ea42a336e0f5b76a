/*
 * Configures a camera's clock during installation in a fixed order. The sync source is first set
 * to "None". The POSIX time zone and DST flag are written unless the camera's current zone string
 * is already accepted. NTP and, when needed, an initial date and time are applied. Finally the
 * sync source is switched to "NTP". Parameter reads and writes go through the param client
 * wrapper, and the NTP server choice goes through the NTP settings service. A VapixException or
 * cancellation from any step surfaces as a CameraInstallException with the
 * DateTimeInstallationError status, so callers see one failure type.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.SystemServices;
using Common.OS;
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;

namespace CameraCompanion.Devices.TimeSettings.Private.Installation
{
    using Parameters = Axis.Vapix.Parameters.Time;
    internal class CameraTimeInstallation : ICameraTimeInstallation
    {
        /// <summary>
        /// Sync source "None"; it is written before any other time change, so the manual date and
        /// time in ConfigureNtpAsync are set while the camera is not syncing.
        /// </summary>
        private static readonly NameValueCollection ManualTimeParameters = new NameValueCollection
        {
            { Parameters.Time.SyncSource, "None" }
        };

        /// <summary>
        /// Sync source "NTP"; it is written last, after ConfigureNtpAsync has written the server
        /// the camera should sync from.
        /// </summary>
        private static readonly NameValueCollection NtpTimeParameters = new NameValueCollection
        {
            { Parameters.Time.SyncSource, "NTP" },
        };

        private readonly ITimeSource timeSource;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IPosixTimeConverter posixTimeConverter;
        private readonly ITimeSettingsRegistryReader timeSettingsRegistryReader;
        private readonly IDateTimeService dateTimeService;
        private readonly IInstallationTimeService installationTimeService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INtpSettingsService ntpSettingsService;

        public CameraTimeInstallation(
            ITimeSource timeSource,
            IParamClientWrapper paramClientWrapper,
            IPosixTimeConverter posixTimeConverter,
            ITimeSettingsRegistryReader timeSettingsRegistryReader,
            IDateTimeService dateTimeService,
            IInstallationTimeService installationTimeService,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            INtpSettingsService ntpSettingsService)
        {
            this.timeSource = timeSource;
            this.paramClientWrapper = paramClientWrapper;
            this.posixTimeConverter = posixTimeConverter;
            this.timeSettingsRegistryReader = timeSettingsRegistryReader;
            this.dateTimeService = dateTimeService;
            this.installationTimeService = installationTimeService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.ntpSettingsService = ntpSettingsService;
        }

        public async Task InstallTimeAsync(Device device, ProductInfo.ProductType productType, IStorageInformation storageInformation, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Log.Info($"Configuring date and time on device: {device}");

            try
            {
                // The order matters: NTP is re-enabled only after the server has been written, and
                // the time zone is handled before the date so the initial date is applied with the
                // intended zone.
                await SetSyncSourceToNoneAsync(device, ct);
                await InstallTimeZoneIfNotInstalledAsync(device, ct);
                await ConfigureNtpAsync(device, productType, storageInformation, ct);
                await SetSyncSourceToNtpAsync(device, ct);
                Log.Info($"Date and time configuration finished {device}");
            }
            catch (VapixException e)
            {
                Log.Warn($"Error when configuring time settings on {device}. {e}.");
                // The VapixException details survive only in the log line above; the thrown
                // exception carries just the message and the status.
                throw new CameraInstallException("Failed to set date and time.", CameraInstallStatus.DateTimeInstallationError);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as the same install error, so callers never see an
                // OperationCanceledException from this method.
                throw new CameraInstallException("Canceled when setting date and time.",
                    CameraInstallStatus.DateTimeInstallationError);
            }
        }

        /// <summary>
        /// Chooses one of three paths. If NTP is not configured, or the storage is a
        /// StreamStorageInfo, the date is set and the server is written; for a configured camera
        /// recording to a stream this path is taken even when a server already exists. If a custom
        /// NTP server is in use, the server is rewritten without touching the date. Otherwise only
        /// a log line is written.
        /// </summary>
        private async Task ConfigureNtpAsync(Device device, ProductInfo.ProductType productType, IStorageInformation storageInformation, CancellationToken ct)
        {
            var ntpSettings = await ntpSettingsService.GetNtpSettingsAsync(device, productType, ct);

            if (!ntpSettings.IsConfigured || storageInformation is StreamStorageInfo)
            {
                // When recording stream: Always use NTP from NVR, as a file might be merged with files from other cameras.
                // Since we might be configuring the NTP settings after connecting the recording, we have to retrieve the server
                // from the storage information and not from the camera which we're configuring (which might have no settings yet).
                var streamStorage = storageInformation as StreamStorageInfo;

                // The initial time comes from the NTP server, or from the recorder the camera is
                // tunnelled through, or else from this PC.
                DateTime dateTime = await installationTimeService.GetInitialDateTimeAsync(device.SerialNumber).ConfigureAwait(false);
                Log.Info($"Setting local date and time to {dateTime} on device: {device}");
                // The initial date is pushed before the NTP server, so the clock starts near the
                // right time even before the camera first syncs.
                await dateTimeService.SetDateTimeAsync(device, productType, dateTime, ct).ConfigureAwait(false);

                // For any storage other than StreamStorageInfo, streamStorage is null, so no
                // recorder is looked up and a null IPv6 address goes into NtpParameter.
                string ipv6Address = await GetIpv6AddressAsync(streamStorage?.NvrDevice).ConfigureAwait(false);
                var ntpParameters = new NtpParameter(device, productType, ipv6Address);

                await ntpSettingsService.SetNtpServerAsync(ntpParameters, ct).ConfigureAwait(false);
            }
            else if (ntpSettings.IsUsingCustomNtp)
            {
                // Rewrites the server with no IPv6 address and without setting the date first.
                var ntpParameters = new NtpParameter(device, productType, null);
                await ntpSettingsService.SetNtpServerAsync(ntpParameters, ct).ConfigureAwait(false);
            }
            else
            {
                Log.Info($"NTP server already configured for {device}, ntp: '{ntpSettings.CustomNtpAddress}'.");
            }
        }

        /// <summary>
        /// Returns null when there is no recorder; otherwise returns the IPv6 address from the
        /// recorder's cached connection info.
        /// </summary>
        private async Task<string> GetIpv6AddressAsync(Device device)
        {
            if (device == null)
            {
                return null;
            }

            var connectionInfo = await deviceConnectionInfoCache.GetAsync(device).ConfigureAwait(false);
            return connectionInfo.Ipv6Address;
        }

        private Task SetSyncSourceToNoneAsync(Device device, CancellationToken ct)
        {
            return paramClientWrapper.SetParametersAsync(device, ManualTimeParameters, ct);
        }

        /// <summary>
        /// A failed read is logged and rethrown, so InstallTimeAsync turns it into a
        /// CameraInstallException and the remaining steps are skipped.
        /// </summary>
        private async Task InstallTimeZoneIfNotInstalledAsync(Device device, CancellationToken ct)
        {
            Log.Info($"Install time zone for {device}.");
            try
            {
                NameValueCollection result = await paramClientWrapper
                    .GetParametersAsync(device, new[] { Parameters.Time.POSIXTimeZone }, ct);
                await HandleGetTimeZoneResponseAsync(result, device, ct);
            }
            catch (VapixException)
            {
                Log.Warn($"Failed to get the time zone parameter for {device}.");
                throw;
            }
        }

        private Task SetSyncSourceToNtpAsync(Device device, CancellationToken ct)
        {
            return paramClientWrapper.SetParametersAsync(device, NtpTimeParameters, ct);
        }

        /// <summary>
        /// The zone is left alone only when the parameter is present and HasCorrectId accepts it. A
        /// missing value or a rejected string both lead to SetTimeZoneAndDtsAsync.
        /// </summary>
        private Task HandleGetTimeZoneResponseAsync(NameValueCollection result, Device device, CancellationToken ct)
        {
            if (result[Parameters.Time.POSIXTimeZone] != null)
            {
                if (posixTimeConverter.HasCorrectId(result[Parameters.Time.POSIXTimeZone]))
                {
                    Log.Info($"Time zone for {device}, was already set in previous installation, no changes.");
                    // An already completed task, used because nothing needs to be written.
                    return Task.FromResult(0);
                }
            }
            else
            {
                Log.Warn($"The time zone parameter for {device} has no value.");
            }

            return SetTimeZoneAndDtsAsync(device, ct);
        }

        /// <summary>
        /// DST is "yes" only when the registry setting is on and the PC's local zone observes DST.
        /// For example, a zone with no DST gives "no" even if the registry setting is on. Both
        /// parameters are sent in a single request.
        /// </summary>
        private Task SetTimeZoneAndDtsAsync(Device device, CancellationToken ct)
        {
            var timeParams = new NameValueCollection();
            if (timeSettingsRegistryReader.IsAutomaticallyAdjustClockForDstEnabled() && timeSource.LocalTimeZoneInfo.SupportsDaylightSavingTime)
            {
                Log.Info($"Enable automatically adjust clock for DTS for {device}.");
                timeParams.Add(Parameters.Time.DST.Enabled, "yes");
            }
            else
            {
                Log.Info($"Disable automatically adjust clock for DTS for {device}.");
                timeParams.Add(Parameters.Time.DST.Enabled, "no");
            }

            // The POSIX string is built from the PC's local zone and the current UTC time, which
            // is passed in alongside the zone.
            var posixString = posixTimeConverter.CreatePosixString(timeSource.LocalTimeZoneInfo, timeSource.GetUtcTime());
            timeParams.Add(Parameters.Time.POSIXTimeZone, posixString);

            Log.Info($"Set time zone for device: {device}.");
            return paramClientWrapper.SetParametersAsync(device, timeParams, ct);
        }
    }
}
