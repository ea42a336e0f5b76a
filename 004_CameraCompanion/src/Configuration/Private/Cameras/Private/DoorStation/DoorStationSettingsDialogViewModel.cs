/*
 * Lets the user read and change the pulse time of one camera's door station port. The allowed
 * range is read once from an injected limit setting when the view model is built. On load it looks
 * up the camera and asks the port finder for the current pulse time, falling back to 7 seconds. On
 * OK it queues a device configuration operation that writes the edited value and closes the dialog
 * without waiting for the write to finish.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices;
using CameraCompanion.LiveView.DoorStation;
using Common;
using Common.Help;
using Common.Settings;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace CameraCompanion.Configuration.Private.Cameras.Private.DoorStation
{
    /// <summary>
    /// XML-serializable pair of bounds; when the elements are absent the defaults are 60 and 1.
    /// </summary>
    [Serializable]
    [XmlRoot("PulseTimeLimit")]
    public class PulseTimeLimitSerializable
    {
        public int Max { get; set; } = 60;
        public int Min { get; set; } = 1;
    }

    internal class DoorStationSettingsDialogViewModel : HelpEnabledDialogViewModelBase, IDoorStationSettingsDialogViewModel
    {
        private readonly CameraId cameraId;
        private readonly ICameraService cameraService;
        private readonly IConfigurationService configurationService;
        private readonly IDoorStationPulseTimeService pulseTimeService;
        private readonly IDoorStationPortFinder portFinder;

        public DoorStationSettingsDialogViewModel(
            CameraId cameraId,
            ICameraService cameraService,
            IHelpService helpService,
            IConfigurationService configurationService,
            IDoorStationPulseTimeService pulseTimeService,
            IDoorStationPortFinder portFinder,
            IDoorStationPulseTimeLimitSetting doorStationPulseTimeSettingLimit) : base(HelpId.Configuration, helpService)
        {
            this.cameraId = cameraId;
            this.cameraService = cameraService;
            this.configurationService = configurationService;
            this.pulseTimeService = pulseTimeService;
            this.portFinder = portFinder;
            // The range is fixed at construction, so an open dialog keeps the bounds it started
            // with.
            MaxAllowedPulseTimeSeconds = doorStationPulseTimeSettingLimit.Value.Max;
            MinAllowedPulseTimeSeconds = doorStationPulseTimeSettingLimit.Value.Min;
        }

        #region Public properties

        /// <summary>
        /// Bound value, filled in by OnLoadedAsync and read back by OnOk.
        /// </summary>
        public uint PulseTimeInSeconds
        {
            get => Get<uint>();
            set => Set(value);
        }

        public int MaxAllowedPulseTimeSeconds { get; }

        public int MinAllowedPulseTimeSeconds { get; }

        #endregion Public properties

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();
            
            var camera = cameraService.TryGetCamera(cameraId);
            // The camera is no longer known, so the property is left as it was.
            if (camera == null)
            {
                return;
            }

            var port = await portFinder.TryGetDoorStationPortAsync(camera.SerialNumber);
            // If no door station port is found, the value falls back to 7 seconds.
            PulseTimeInSeconds = port?.PulseTimeInSeconds ?? 7u;
        }

        protected override bool OnOk()
        {
            // Without a device nothing is written, but returning true still closes the dialog.
            if (cameraService.TryGetDevice(cameraId, out Device device))
            {
                // The write is started and handed to FailOnFaulted instead of being awaited, so
                // the dialog closes at once.
                SetPulseTimeValueAsync(device, PulseTimeInSeconds).FailOnFaulted();
            }

            return true;
        }

        private Task SetPulseTimeValueAsync(Device device, uint pulseTimeInSeconds)
        {
            // Wraps the write in a DeviceOperation for the device's serial number; the seconds
            // become a TimeSpan (7 gives 00:00:07) and the write cannot be cancelled.
            return configurationService.ConfigureDeviceAsync(device.SerialNumber, new DeviceOperation(
                async _ => await pulseTimeService.SetPulseTimeParameterAsync(device, TimeSpan.FromSeconds(pulseTimeInSeconds), CancellationToken.None), ""));
        }
    }
}
