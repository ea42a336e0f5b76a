/*
 * Backs the notifications dialog, whose single toggle adds or removes event topics on one camera.
 * IsActive starts as whether the supplied topic list has any entries. Enabling adds
 * motion-detection topics across the device's video sources and, on door stations, one more topic.
 * Disabling reloads the topic list from the device and removes every topic in it. When either path
 * reports failure, IsActive is flipped and an error dialog is shown.
 */
namespace CameraCompanion.Devices.Notifications.Private
{
    using CameraCompanion.NorraRia.Devices;
    using CameraCompanion.NorraRia.Devices.Events;
    using CameraCompanion.Cameras;
    using CameraCompanion.Common.Service.Dialog;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Wrappers.Connect.Devices;
    using global::Common.Help;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Axis.UI.Mvvm;
    using Resources = Properties.Resources;

    internal class NotificationsDialogViewModel :
        HelpEnabledDialogViewModelBase, INotificationsDialogViewModel
    {
        private readonly CameraId cameraId;
        private readonly IDeviceEventConfigurationService deviceEventConfigurationService;
        private readonly IErrorMessageService errorMessageService;
        private readonly IDevicesClientWrapper devicesClientWrapper;
        /// <summary>
        /// Video source count captured at construction and passed to AddVmdEventTopicsAsync on each
        /// enable.
        /// </summary>
        private readonly int videoSources;

        /// <summary>
        /// Topic list that drives IsActive; it is replaced by the reloaded list before each
        /// disable, so removal works on the device's current topics rather than the ones passed to
        /// the constructor.
        /// </summary>
        private IReadOnlyList<DeviceEventTopicInfo> eventInfos;

        public NotificationsDialogViewModel(
            CameraId cameraId,
            DeviceInfo deviceInfo,
            IReadOnlyList<DeviceEventTopicInfo> eventInfo,
            IHelpService helpService,
            IDeviceEventConfigurationService deviceEventConfigurationService,
            IErrorMessageService errorMessageService,
            IDevicesClientWrapper devicesClientWrapper)
            : base(HelpId.TopicsEventsNotifications, helpService)
        {
            this.cameraId = cameraId;
            this.deviceEventConfigurationService = deviceEventConfigurationService;
            this.errorMessageService = errorMessageService;
            this.devicesClientWrapper = devicesClientWrapper;
            this.ProductType = deviceInfo.ProductType;
            this.videoSources = deviceInfo.VideoSourceCount;
            this.ToggleNotificationsCommand = new AsyncCommand(this.ToggleNotificationsAsync);
            this.eventInfos = eventInfo;
            // An empty list means notifications start as off; zero topics gives IsActive false.
            this.IsActive = this.eventInfos.Any();
        }

        public IAsyncCommand ToggleNotificationsCommand { get; }

        public CameraCompanion.Devices.ProductInfo.ProductType ProductType { get; }

        public bool IsActive
        {
            get { return this.Get<bool>(); }

            private set { this.Set(value); }
        }

        private async Task UpdateDeviceEventTopicsListAsync()
        {
            var eventTopicInfos = await this.devicesClientWrapper.GetDeviceEventTopicsAsync(this.cameraId.ToString(), default);
            // A null reply becomes an empty list, so Any() has a list to check and IsActive
            // becomes false.
            this.eventInfos = eventTopicInfos ?? new List<DeviceEventTopicInfo>();
            this.IsActive = this.eventInfos.Any();
        }

        private async Task ToggleNotificationsAsync()
        {
            bool success;

            if (!this.IsActive)
            {
                // Turns the toggle on before the enable calls finish, so the view shows the new
                // state at once; the failure branch below flips it back.
                this.IsActive = !this.IsActive;
                success = await this.EnableNotificationsAsync();
            }
            else
            {
                success = await this.DisableNotificationsAsync();
            }

            if (!success)
            {
                // Inverts IsActive from whatever value it holds at this point, then reports the
                // failure with a fixed title and message.
                this.IsActive = !this.IsActive;
                this.errorMessageService.ShowErrorMessage(
                    Resources.NotificationDialog_ErrorDialog_Title,
                    Resources.NotificationDialogProgress_ErrorMessage);
            }
        }

        private async Task<bool> EnableNotificationsAsync()
        {
            // Stops at the first failing step: if the motion-detection topics cannot be added, the
            // door-station topic is never attempted.
            if (!await this.deviceEventConfigurationService.AddVmdEventTopicsAsync(this.cameraId.ToString(), this.videoSources, default))
            {
                return false;
            }

            if (this.ProductType == ProductType.DoorStation)
            {
                // On door stations the result is that of the extra door-station topic; other
                // products succeed once the motion-detection topics are in.
                return await this.deviceEventConfigurationService.AddDoorStationEventTopicAsync(this.cameraId.ToString(), default);
            }

            return true;
        }

        private async Task<bool> DisableNotificationsAsync()
        {
            await this.UpdateDeviceEventTopicsListAsync();
            return await this.deviceEventConfigurationService.RemoveEventTopicsAsync(this.cameraId.ToString(), this.eventInfos, default);
        }
    }
}
