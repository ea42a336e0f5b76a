/*
 * Item view model for one non-camera device in the configuration list, identified by its serial
 * number. It builds its name and status child view models through the supplied factories, each
 * keyed by the same serial. It owns both children, so disposing the item disposes them.
 */
namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Item
{
    using System;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Name;
    using CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Status;

    internal class DeviceItemViewModel : ViewModelBase, IDeviceItemViewModel
    {
        private readonly ILog log = Log.Create();

        public DeviceItemViewModel(
            string serialNumber,
            Func<string, IDeviceStatusViewModel> statusProvider,
            Func<string, IDeviceNameViewModel> deviceNameViewModelProvider)
        {
            // Checked before the factories run, so no child view model is ever built for an empty
            // or blank serial.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            this.log.Debug($"Created for {serialNumber}");

            this.SerialNumber = serialNumber;
            this.DeviceNameViewModel = deviceNameViewModelProvider.Invoke(this.SerialNumber);
            this.StatusViewModel = statusProvider.Invoke(this.SerialNumber);
        }

        public string SerialNumber { get; }

        public IDeviceNameViewModel DeviceNameViewModel { get; }

        public IDeviceStatusViewModel StatusViewModel { get; }

        public void Dispose()
        {
            this.log.Debug("Disposing");
            // Children are disposed in the order they were created: name first, then status.
            this.DeviceNameViewModel.Dispose();
            this.StatusViewModel.Dispose();
        }
    }
}
