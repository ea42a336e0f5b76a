/*
 * Holds the editable display name of one non-camera device and keeps it in step with the stored
 * settings. The name is read from the setting service at construction and read again whenever the
 * collection-change notifier reports a change for this serial number; changes for other serials
 * are filtered out. The user edits Name through binding, and ChangeNameCommand sends that current
 * text to the rename service. Disposing ends the change subscription.
 */
namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Name
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Reactive.Linq;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using CameraCompanion.Devices.CollectionChanges;
    using CameraCompanion.NonCameraDevices;
    using CameraCompanion.Configuration.NonCameraDeviceConfig.Private.Services.Rename;

    internal class DeviceNameViewModel : ViewModelBase, IDisposable, IDeviceNameViewModel
    {
        private readonly ILog log = Log.Create();
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IRenameNonCameraDeviceService renameNonCameraDeviceService;
        private readonly IDisposable deviceCollectionChangeSubscription;

        public DeviceNameViewModel(
            string serialNumber,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            IRenameNonCameraDeviceService renameNonCameraDeviceService)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            this.log.Debug($"Created for {serialNumber}");
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.renameNonCameraDeviceService = renameNonCameraDeviceService;

            // The subscription is made before the first read, so a change reported after this
            // point still triggers a fresh read.
            this.deviceCollectionChangeSubscription = deviceCollectionChangeNotifier
                .DeviceCollectionChanges
                .Where(n => n.SerialNumber == serialNumber)
                .Subscribe(this.HandleDeviceCollectionChanged);

            this.Name = this.GetName(serialNumber);
            // The command captures the constructor's serial, so it always renames this device with
            // whatever Name holds at the moment it runs.
            this.ChangeNameCommand = new AsyncCommand(() => this.ChangeNameAsync(serialNumber));
        }

        public string Name
        {
            get => this.Get<string>();

            set => this.Set(value);
        }

        public IAsyncCommand ChangeNameCommand { get; }

        public void Dispose()
        {
            this.log.Debug($"Disposing");
            this.deviceCollectionChangeSubscription.Dispose();
        }

        private void HandleDeviceCollectionChanged(DeviceCollectionChangeNotification notification)
        {
            this.Name = this.GetName(notification.SerialNumber);
        }

        /// <summary>
        /// Returns an empty string when the setting service has no device for the serial, so a
        /// failed lookup shows a blank name.
        /// </summary>
        private string GetName(string serialNumber)
        {
            if (this.nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var device))
            {
                return device.Name;
            }

            return string.Empty;
        }

        private Task ChangeNameAsync(string serialNumber)
        {
            this.log.Info($"ControlEvent - Change name of {serialNumber} to {this.Name}.");
            // No cancellation token is passed, so a rename that has started cannot be cancelled
            // from here.
            return this.renameNonCameraDeviceService.RenameAsync(serialNumber, this.Name, CancellationToken.None);
        }
    }
}
