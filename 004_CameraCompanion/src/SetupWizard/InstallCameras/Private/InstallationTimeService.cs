/*
 * Picks the date and time to write to a camera during installation. It asks the configured NTP
 * server first. If that yields nothing and the camera is reached through a tunnel, it reads the
 * clock of the recorder that provides the tunnel. Otherwise it falls back to this machine's local
 * time.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.Nvr;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
    using CameraCompanion.Devices.TimeSettings;
    using CameraCompanion.Wrappers.Vapix.Nvr.DateAndTime;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Axis.Core.Logging;

    internal class InstallationTimeService : IInstallationTimeService
    {
        private readonly INtpServerTimeRetriever ntpServerTimeRetriever;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly ITunnelService tunnelService;
        private readonly ITimeSource timeSource;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INvrService nvrService;
        private readonly INvrDateTimeClientWrapper nvrDateTimeClientWrapper;

        public InstallationTimeService(
            INtpServerTimeRetriever ntpServerTimeRetriever,
            INtpServerSetting ntpServerSetting,
            ITunnelService tunnelService,
            ITimeSource timeSource,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            INvrService nvrService,
            INvrDateTimeClientWrapper nvrDateTimeClientWrapper)
        {
            this.ntpServerTimeRetriever = ntpServerTimeRetriever;
            this.ntpServerSetting = ntpServerSetting;
            this.tunnelService = tunnelService;
            this.timeSource = timeSource;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.nvrService = nvrService;
            this.nvrDateTimeClientWrapper = nvrDateTimeClientWrapper;
        }

        public async Task<DateTime> GetInitialDateTimeAsync(string serialNumber)
        {
            var dateTime = await this.ntpServerTimeRetriever.TryGetNtpTimeAsync(this.ntpServerSetting.Value);
            Log.Debug($"The time retrieved from NTP server is '{dateTime}'");

            // The NVR is only tried when NTP returned no value; the && keeps the tunnel check from
            // running when NTP already answered.
            if (!dateTime.HasValue && await this.tunnelService.IsTunnelingAsync(serialNumber))
            {
                dateTime = await this.TryGetNvrDateTimeAsync(serialNumber);
                Log.Debug($"The time retrieved from NVR server is '{dateTime}'");
            }

            // Local time is the last resort, so the method returns a value whenever the calls
            // above complete without throwing.
            return dateTime ?? this.timeSource.GetLocalTime();
        }

        private async Task<DateTime?> TryGetNvrDateTimeAsync(string cameraSerial)
        {
            var cameraConnectionInfo = await this.deviceConnectionInfoCache.GetAsync(cameraSerial);

            // A camera without a tunnel entry has no recorder to ask, so null sends the caller on
            // to local time.
            if (cameraConnectionInfo.Tunnel == null)
            {
                Log.Debug($"The device {cameraSerial} has no tunnel.");
                return null;
            }

            // The recorder is found by matching the tunnel's serial number against the known NVR
            // devices; the first match wins.
            var recorder = this.nvrService.Devices.FirstOrDefault(
                d => d.SerialNumber == cameraConnectionInfo.Tunnel.SerialNumber);

            if (recorder == null)
            {
                Log.Debug($"Can't find device for {cameraConnectionInfo.Tunnel.SerialNumber}");
                return null;
            }

            try
            {
                var timeInfo = await this.nvrDateTimeClientWrapper.GetDateTimeAsync(recorder, System.Threading.CancellationToken.None);
                // SpecifyKind only relabels the value as local and leaves the clock reading
                // unchanged, so 14:30 from the NVR stays 14:30.
                var result = DateTime.SpecifyKind(timeInfo.DateTime, DateTimeKind.Local);
                Log.Debug($"Received date and time from ACR {result} from NVR.");
                return result;
            }
            catch (NvrException exception)
            {
                // Only NvrException is turned into null here; other exceptions reach the caller.
                Log.Warn($"Could not get date and time from NVR. Exception: {exception}.");
                return null;
            }
        }
    }
}
