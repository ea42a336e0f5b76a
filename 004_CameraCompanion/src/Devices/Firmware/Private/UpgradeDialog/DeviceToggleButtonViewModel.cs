/*
 * A selectable view model for one device in the upgrade dialog. It exposes the device's model
 * info, connection text, tooltip, name and state, and it can hold one snapshot view model per
 * camera. Derived classes set Name and SnapshotViewModels through protected setters, using
 * GetCameraNames and LoadSnapshotsAsync. Changing DeviceState to a different value raises
 * DeviceStateChanged before the new value is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Devices.ProductInfo;
using Common.Extensions;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class DeviceToggleButtonViewModel : SelectableItemViewModelBase, IDeviceToggleButtonViewModel
    {
        /// <summary>
        /// Maps a camera id to its snapshot view model. LoadSnapshotsAsync calls it once for each
        /// camera.
        /// </summary>
        private readonly Func<CameraId, ICameraSnapshotViewModel> cameraSnapshotViewModelProvider;

        public DeviceToggleButtonViewModel(DeviceModelInfo deviceModelInfo, Func<CameraId, ICameraSnapshotViewModel> cameraSnapshotViewModelProvider)
        {
            this.cameraSnapshotViewModelProvider = cameraSnapshotViewModelProvider;
            // Device and ModelName are read through DeviceModelInfo on every access, so it must
            // not be null.
            Parameter.RequiresNotNull(deviceModelInfo, nameof(deviceModelInfo));

            this.DeviceModelInfo = deviceModelInfo;
        }

        public event EventHandler<DeviceStateChangedEventArgs?>? DeviceStateChanged;

        public Device Device => this.DeviceModelInfo.Device;

        public string ModelName => this.DeviceModelInfo.ModelName;

        public DeviceModelInfo DeviceModelInfo { get; }

        public string ConnectionInformationText
        {
            get => Get<string>();
            set => Set(value);
        }

        public DeviceState DeviceState
        {
            get => Get<DeviceState>();
            set
            {
                // Assigning the current state again does nothing and raises no event.
                if (this.DeviceState == value)
                {
                    return;
                }

                // The event fires before Set. A handler that reads DeviceState still sees the old
                // value, and only the event args carry the new one.
                DeviceStateChanged?.Invoke(this, new DeviceStateChangedEventArgs(value));
                Set(value);
            }
        }

        public string ToolTip
        {
            get => Get<string>();
            set => Set(value);
        }

        public string Name
        {
            get => Get<string>();
            protected set => Set(value);
        }

        public IReadOnlyList<ICameraSnapshotViewModel> SnapshotViewModels { get; protected set; }

        /// <summary>
        /// With no cameras this returns a one-element list holding the device's serial number. Two
        /// cameras give their two names in collection order.
        /// </summary>
        protected static IReadOnlyList<string> GetCameraNames(Device device, IReadOnlyCollection<Camera> cameras)
        {
            if (!cameras.Any())
            {
                return new List<string> { device.SerialNumber };
            }

            return cameras.Select(camera => camera.Name).ToReadOnlyList();
        }

        protected async Task LoadSnapshotsAsync(IEnumerable<Camera> cameras)
        {
            // The list is replaced before any fetch starts, so it holds every view model even if a
            // fetch later fails.
            this.SnapshotViewModels = cameras.Select(c => this.cameraSnapshotViewModelProvider(c.Id)).ToReadOnlyList();
            // All fetches run together, and the task ends when every one has finished. If any
            // fetch faults, the await throws.
            await Task.WhenAll(this.SnapshotViewModels.Select(s => s.FetchSnapshotAsync(false))).ConfigureAwait(false);
        }
    }
}
