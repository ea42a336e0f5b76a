/*
 * Applies date, time zone and NTP settings to a camera being installed, through VAPIX parameter,
 * date and NTP wrappers. InstallTimeAsync runs four steps in a fixed order. It sets the sync
 * source to None, writes the time zone if the camera's current one is not recognised as correct,
 * writes the clock and NTP server when needed, then sets the sync source to NTP. A VapixException
 * or cancellation in any step stops the remaining steps and is rethrown as CameraInstallException
 * with DateTimeInstallationError.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Wrappers.Vapix.DateAndTime;
    using CameraCompanion.Wrappers.Vapix.Param;
    using global::Common.OS;
    using global::Common.SystemServices;
    using System;
    using System.Collections.Specialized;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Core.Threading;
    using Axis.Vapix;
    using Axis.Vapix.Parameters;
    using Axis.Vapix.Parameters.Time;
    using Devices.TimeSettings;
    using Devices.TimeSettings.Private.Ntp;
    using IDeviceNtpService = CameraCompanion.Devices.TimeSettings.Private.Ntp.IDeviceNtpService;

    internal class TimeInstallation : ITimeInstallation
    {
        /// <summary>
        /// Parameter set that turns off time synchronisation; shared by all instances and sent
        /// unchanged on every install.
        /// </summary>
        private static readonly NameValueCollection ManualTimeParameters = new NameValueCollection
            {{ Time.SyncSource, "None" }};

        /// <summary>
        /// Parameter set that switches synchronisation to NTP, sent as the last step once the NTP
        /// server is configured.
        /// </summary>
        private static readonly NameValueCollection NtpTimeParameters = new NameValueCollection
            {{ Time.SyncSource, "NTP" }};

        private readonly ITimeSource timeSource;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IPosixTimeConverter posixTimeConverter;
        private readonly ITimeSettingsRegistryReader timeSettingsRegistryReader;
        private readonly IDeviceNtpService deviceNtpService;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly ITunnelService tunnelService;
        private readonly IDateClientWrapper dateClientWrapper;
        private readonly IDeviceNtpConfigurationService deviceNtpConfigurationService;
        private readonly IInstallationTimeService installationTimeService;

        public TimeInstallation(
            ITimeSource timeSource,
            IParamClientWrapper paramClientWrapper,
            IPosixTimeConverter posixTimeConverter,
            ITimeSettingsRegistryReader timeSettingsRegistryReader,
            IDeviceNtpService deviceNtpService,
            INtpServerSetting ntpServerSetting,
            ITunnelService tunnelService,
            IDateClientWrapper dateClientWrapper,
            IDeviceNtpConfigurationService deviceNtpConfigurationService,
            IInstallationTimeService installationTimeService)
        {
            this.timeSource = timeSource;
            this.paramClientWrapper = paramClientWrapper;
            this.posixTimeConverter = posixTimeConverter;
            this.timeSettingsRegistryReader = timeSettingsRegistryReader;
            this.deviceNtpService = deviceNtpService;
            this.ntpServerSetting = ntpServerSetting;
            this.tunnelService = tunnelService;
            this.dateClientWrapper = dateClientWrapper;
            this.deviceNtpConfigurationService = deviceNtpConfigurationService;
            this.installationTimeService = installationTimeService;
        }

        public async Task InstallTimeAsync(InstallCamera camera)
        {
            // A null camera is rejected before anything is logged or sent to the device.
            Parameter.RequiresNotNull(camera);

            Log.Info("Configuring date and time on camera: {0}", camera);

            var device = camera.ToDevice();

            try
            {
                // Order matters: the sync source goes to None before the time zone and clock are
                // written, and is set to NTP only after the NTP server address has been written.
                await this.SetSyncSourceToNoneAsync(device);
                await this.InstallTimeZoneIfNotInstalledAsync(device);
                await this.ConfigureNtpAsync(device);
                await this.SetSyncSourceToNtpAsync(device);
                Log.Info("Date and time configuration finished on camera: {0}", camera);
            }
            catch (VapixException exception)
            {
                Log.Warn("Error when asking for time on camera: {0}. Message: {1}", camera, exception.Message);
                // Only the message is logged; the original exception is not attached to the
                // CameraInstallException.
                throw new CameraInstallException("Failed to set date and time.", CameraInstallStatus.DateTimeInstallationError);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported with the same status as a VAPIX failure, so callers
                // cannot tell the two apart by status.
                throw new CameraInstallException("Canceled when setting date and time.", CameraInstallStatus.DateTimeInstallationError);
            }
        }

        private async Task ConfigureNtpAsync(Devices.Device device)
        {
            var ntpSettings = await this.deviceNtpService.GetNtpSettingsAsync(device, default);

            // Time and server are rewritten when the camera has no NTP configured or when it is
            // reached through a tunnel; a tunnelled camera is reconfigured even if it already has
            // an NTP server.
            if (!ntpSettings.IsConfigured || await this.tunnelService.IsTunnelingAsync(device.SerialNumber))
            {
                //If we can't read the NTP settings we assume that it is not configured and we set the time,
                //If we are unsure that we will be using the new time its actually better to set it in the camera correctly here.
                //see  CC-702
                var dateTime = await this.installationTimeService.GetInitialDateTimeAsync(device.SerialNumber);
                // The initial value comes from NTP, the tunnel's recorder or this machine, in that
                // order of preference.
                Log.Info($"Setting local date and time to {dateTime} on device: {device}");
                await this.dateClientWrapper.SetLocalDateAndTimeAsync(device, dateTime, default);

                Log.Info($"Setting NTP server address on device: {device}");

                // Wait until time or date on client has been set. Configure NTP when time is set to avoid that configuration is turned off. See CC-1450.
                await this.deviceNtpConfigurationService.SetNtpServerAsync(new[] { device }, this.ntpServerSetting.Value, default);
            }
            else
            {
                // A camera with its own NTP setup and no tunnel keeps its clock and server
                // untouched.
                Log.Info($"The device already using a NTP server: {device}, ntp: {ntpSettings.CustomNtpAddress}");
            }
        }

        private Task SetSyncSourceToNoneAsync(Devices.Device device)
        {
            return this.paramClientWrapper.SetParametersAsync(device, ManualTimeParameters);
        }

        private async Task InstallTimeZoneIfNotInstalledAsync(Devices.Device device)
        {
            Log.Info($"Install time zone for {device}.");

            try
            {
                var posixTimeZoneParameters = new[] { Time.POSIXTimeZone };
                // Reads only the POSIX time zone parameter; the answer decides whether a new zone
                // must be written.
                var result = await this.paramClientWrapper.GetParametersAsync(device, posixTimeZoneParameters);
                await this.HandleGetTimeZoneResponseAsync(result, device);
            }
            catch (VapixException)
            {
                Log.Warn($"Failed to get the time zone parameter for {device}.");
                // The warning is logged and the same VapixException is rethrown, so
                // InstallTimeAsync turns it into a CameraInstallException.
                throw;
            }
        }

        private Task SetSyncSourceToNtpAsync(Devices.Device device)
        {
            return this.paramClientWrapper.SetParametersAsync(device, NtpTimeParameters);
        }

        private Task HandleGetTimeZoneResponseAsync(NameValueCollection result, Devices.Device device)
        {
            // A missing value and a value that HasCorrectId rejects both fall through to writing a
            // new time zone; only a present, accepted value skips the write.
            if (result[Time.POSIXTimeZone] != null)
            {
                if (this.posixTimeConverter.HasCorrectId(result[Time.POSIXTimeZone]))
                {
                    Log.Info($"Time zone for {device}, was already set in previous installation, no changes.");
                    // Already finished task, so the caller's await returns without contacting the
                    // device.
                    return TaskBuilder.FromIsCompleted();
                }
            }
            else
            {
                Log.Warn($"The time zone parameter for {device} has no value.");
            }

            return this.SetTimeZoneAndDtsAsync(device);
        }

        private Task SetTimeZoneAndDtsAsync(Devices.Device device)
        {
            var timeParameters = new NameValueCollection();

            // DST is enabled only when both the registry setting and the local time zone allow it;
            // for example, a zone without daylight saving gets "no" even if the registry setting
            // is on.
            if (this.timeSettingsRegistryReader.IsAutomaticallyAdjustClockForDstEnabled()
                && this.timeSource.LocalTimeZoneInfo.SupportsDaylightSavingTime)
            {
                Log.Info($"Enable automatically adjust clock for DTS for {device}.");
                timeParameters.Add(Time.DST.Enabled, "yes");
            }
            else
            {
                Log.Info($"Disable automatically adjust clock for DTS for {device}.");
                timeParameters.Add(Time.DST.Enabled, "no");
            }

            // The POSIX string is built from this machine's time zone and the current UTC time,
            // and is written together with the DST flag in one parameter request.
            var posixString = this.posixTimeConverter.CreatePosixString(
                this.timeSource.LocalTimeZoneInfo, this.timeSource.GetUtcTime());
            timeParameters.Add(Time.POSIXTimeZone, posixString);

            Log.Info($"Set time zone for device: {device}.");
            return this.paramClientWrapper.SetParametersAsync(device, timeParameters);
        }
    }
}
