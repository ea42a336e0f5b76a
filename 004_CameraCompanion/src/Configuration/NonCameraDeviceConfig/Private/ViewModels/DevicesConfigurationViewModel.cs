/*
 * Backs the recorders page: it keeps an observable list of item view models fed by device
 * collection change notifications, and it publishes the selected item's serial number.
 * Notifications are moved to the scheduler from ISchedulerProvider, and OnDeviceChanged handles
 * them one at a time under a lock, adding or removing items. Setting SelectedDevice always
 * publishes the selection, with an empty string standing for no device. OnLoaded registers F5 to
 * start a cache refresh and selects the first item. OnUnloaded removes that key listener and
 * clears the selection, so loading and unloading must come in pairs.
 */
using Common.Help;
namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows.Input;

    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using global::Common.KeyboardManagement;
    using global::Common.Telemetry;

    using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
    using CameraCompanion.Configuration.NonCameraDeviceConfig.Private.Commands;
    using CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Item;
    using CameraCompanion.Devices.CollectionChanges;
    using CameraCompanion.Devices.Restart;
    using CameraCompanion.Devices.Restore;
    using CameraCompanion.Devices.TimeSettings;
    using CameraCompanion.NonCameraDevices;
    using CameraCompanion.Properties;

    using global::Common.Help;

    /// <summary>
    /// The devices configuration view model.
    /// </summary>
    [SingleInstance]
    internal class DevicesConfigurationViewModel : ViewModelBase, IDevicesConfigurationViewModel
    {
        /// <summary>
        /// A single static instance is passed both to RegisterKeyListener in OnLoaded and to
        /// UnregisterKeyListener in OnUnloaded.
        /// </summary>
        private static readonly KeyGesture RefreshGesture = new KeyGesture(Key.F5);

        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IGlobalKeyboardService globalKeyboardService;
        private readonly Func<string, IDeviceItemViewModel> deviceItemViewModelProvider;
        private readonly IDeviceSelectionPublisher deviceSelectionPublisher;
        private readonly INonCamerasCacheRefresher nonCamerasCacheRefresher;
        /// <summary>
        /// Serializes the add and remove handling in OnDeviceChanged, so a list search and a list
        /// change never interleave.
        /// </summary>
        private readonly object syncObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesConfigurationViewModel"/> class.
        /// </summary>
        public DevicesConfigurationViewModel(
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IGlobalKeyboardService globalKeyboardService,
            Func<string, IDeviceItemViewModel> deviceItemViewModelProvider,
            IDeviceSelectionPublisher deviceSelectionPublisher,
            INonCamerasCacheRefresher nonCamerasCacheRefresher,
            ISchedulerProvider schedulerProvider,
            IRestartCommand restartCommand,
            IRestoreCommand restoreCommand,
            ITimeSettingsCommand timeSettingsCommand,
            IRefreshNonCameraDevicesCommand refreshCommand)
        {
            // The tool bar's commands act on the device published through deviceSelectionPublisher.
            this.RestartCommand = restartCommand;
            this.RestoreCommand = restoreCommand;
            this.TimeSettingsCommand = timeSettingsCommand;
            this.RefreshCommand = refreshCommand;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.globalKeyboardService = globalKeyboardService;
            this.deviceItemViewModelProvider = deviceItemViewModelProvider;
            this.deviceSelectionPublisher = deviceSelectionPublisher;
            this.nonCamerasCacheRefresher = nonCamerasCacheRefresher;
            // ObserveOn makes OnDeviceChanged, and with it every change to the bound Devices list,
            // run on the provider's scheduler rather than on the publisher's thread.
            deviceCollectionChangeNotifier.DeviceCollectionChanges.ObserveOn(schedulerProvider.GetScheduler())
                .Subscribe(this.OnDeviceChanged);
        }

        /// <inheritdoc />
        public string Title => Resources.DevicesConfigurationViewModel_Recorders;

        /// <inheritdoc />
        public string ToolTip => Resources.DevicesConfigurationViewModel_ToolTip;

        /// <inheritdoc />
        public HelpId HelpId => global::Common.Help.HelpId.Recorders;

        /// <inheritdoc/>
        public string TrackName => "Devices configuration";

        /// <inheritdoc />
        public ObservableCollection<IDeviceItemViewModel> Devices { get; } =
            new ObservableCollection<IDeviceItemViewModel>();

        /// <inheritdoc />
        public IRestartCommand RestartCommand { get; }

        /// <inheritdoc />
        public IRestoreCommand RestoreCommand { get; }

        /// <inheritdoc />
        public ITimeSettingsCommand TimeSettingsCommand { get; }

        /// <summary>
        /// Refreshes the recorders' caches, as F5 does.
        /// </summary>
        public IRefreshNonCameraDevicesCommand RefreshCommand { get; }

        /// <inheritdoc />
        public IDeviceItemViewModel SelectedDevice
        {
            get => this.Get<IDeviceItemViewModel>();

            set
            {
                this.Set(value);
                // The publish follows Set, so SelectedDevice already holds the new value. A null
                // selection is sent as string.Empty, so subscribers never receive a null serial
                // number.
                this.deviceSelectionPublisher.NotifySelectionChange(this.SelectedDevice?.SerialNumber ?? string.Empty);
            }
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            Log.Debug(nameof(this.OnLoaded));
            base.OnLoaded();

            // While the page is loaded, F5 starts Refresh. The registration holds until OnUnloaded
            // removes it.
            this.globalKeyboardService.RegisterKeyListener(RefreshGesture, () =>
            {
                this.Refresh();
                return false;
            });

            // When the list is empty this sets null, which publishes an empty serial number.
            this.SelectedDevice = this.Devices.FirstOrDefault();
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            Log.Debug(nameof(this.OnUnloaded));
            base.OnUnloaded();

            this.globalKeyboardService.UnregisterKeyListener(RefreshGesture);

            // Clearing the selection publishes an empty serial number once the page is gone.
            this.SelectedDevice = null;
        }

        private void OnDeviceChanged(DeviceCollectionChangeNotification notification)
        {
            lock (this.syncObject)
            {
                // Only Added and Removing change the list; any other action falls through the
                // switch and is ignored.
                switch (notification.Action)
                {
                    case DeviceCollectionChangeAction.Added:
                        this.AddItem(notification.SerialNumber);
                        break;
                    case DeviceCollectionChangeAction.Removing:
                        this.RemoveItem(notification.SerialNumber);
                        break;
                }
            }
        }

        private void RemoveItem(string serialNumber)
        {
            // SingleOrDefault throws when two items share a serial number. When none matches it
            // returns null: Remove(null) then changes nothing and the null-conditional skips
            // Dispose. The item is taken out of the list before it is disposed.
            var deviceItemViewModel = this.Devices.SingleOrDefault(d => d.SerialNumber == serialNumber);
            this.Devices.Remove(deviceItemViewModel);
            deviceItemViewModel?.Dispose();

            // The first remaining item is picked only when nothing is selected at this point; a
            // selection that is still set is kept.
            if (this.SelectedDevice == null)
            {
                this.SelectedDevice = this.Devices.FirstOrDefault();
            }
        }

        private void AddItem(string serialNumber)
        {
            // Only devices already in the settings service with the PritaRo product type are
            // listed; everything else is skipped.
            if (this.nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var device)
                && device.ProductType == CameraCompanion.Devices.ProductInfo.ProductType.PritaRo)
            {
                // The item view model is built by the injected factory from the serial number
                // alone.
                this.Devices.Add(this.deviceItemViewModelProvider(serialNumber));
            }
        }

        private void Refresh()
        {
            Log.Info("ControlEvent - Refresh");
            // The refresh task is not awaited, so Refresh returns at once; FailOnFaulted is
            // attached to the task's outcome.
            this.nonCamerasCacheRefresher.RefreshValidDevicesAsync().FailOnFaulted();
        }
    }
}
