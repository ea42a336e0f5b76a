/*
 * Shows the devices from a given upgrade list as selectable items and starts firmware upgrades for
 * the selected ones. Loading builds one item per device through the button factory. It then
 * subscribes to each item's property and state changes and, last, to the collection's selection
 * changes; unloading removes the same handlers. Every change runs UpdateSelection, which keeps
 * CanUpgrade and IsAllSelected in step. IsAllSelected in turn decides whether an item is selected
 * when it becomes Ready.
 */
using Axis.UI.Mvvm;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class AvailableUpgradesViewModel : ViewModelBase, IUpgradeContentViewModel
    {
        private readonly IReadOnlyList<FirmwareUpgradeDevice> upgradeDevices;
        private readonly IFirmwareUpgradeService firmwareUpgradeService;
        private readonly IDeviceButtonFactory deviceButtonFactory;

        public bool CanUpgrade
        {
            get { return Get<bool>(); }

            private set { Set(value); }
        }

        /// <summary>
        /// Visible when any item's product type is PritaRo, otherwise Hidden, which in WPF still
        /// keeps the element's layout space.
        /// </summary>
        public Visibility AnyNvrToUpgrade
        {
            get { return Get<Visibility>(); }

            private set { Set(value); }
        }

        public bool IsAllSelected
        {
            get { return Get<bool>(); }

            private set { Set(value); }
        }

        public ICommand SelectAllCommand { get; }

        public SelectableCollection<IDeviceToggleButtonViewModel> UpgradableDevices { get; }

        public AvailableUpgradesViewModel(IReadOnlyList<FirmwareUpgradeDevice> upgradeDevices, IFirmwareUpgradeService firmwareUpgradeService, IDeviceButtonFactory deviceButtonFactory)
        {
            this.upgradeDevices = upgradeDevices;
            this.firmwareUpgradeService = firmwareUpgradeService;
            this.deviceButtonFactory = deviceButtonFactory;

            SelectAllCommand = new RelayCommand(ToggleSelectAll);
            UpgradableDevices = new SelectableCollection<IDeviceToggleButtonViewModel>();
            AnyNvrToUpgrade = Visibility.Collapsed;
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            UpgradableDevices.Clear();
            UpgradableDevices.AddRange(deviceButtonFactory.CreateViewModels(upgradeDevices));

            foreach (IDeviceToggleButtonViewModel upgradableDevice in UpgradableDevices)
            {
                upgradableDevice.PropertyChanged += UpgradableDevicePropertyChangedHandler;
                upgradableDevice.DeviceStateChanged += OnDeviceStateChanged;
            }

            UpdateAnyNvrToUpgrade();
            UpdateSelection();
            // Set after UpdateSelection, so select-all starts on whatever that computed; items
            // reaching Ready afterwards are then selected by OnDeviceStateChanged.
            IsAllSelected = true;
            // Attached only after the list is filled and the flags are set, so the initial fill
            // runs no selection handler.
            UpgradableDevices.SelectionChanged += SelectionStateChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            
            foreach (IDeviceToggleButtonViewModel upgradableDevice in UpgradableDevices)
            {
                upgradableDevice.DeviceStateChanged -= OnDeviceStateChanged;
                upgradableDevice.PropertyChanged -= UpgradableDevicePropertyChangedHandler;
            }

            UpgradableDevices.SelectionChanged -= SelectionStateChanged;
        }

        public Task UpgradeDevicesAsync()
        {
            IReadOnlyList<FirmwareUpgradeInfoBase> firmwareUpgrades = GetFirmwareUpgrades();
            return firmwareUpgradeService.UpgradeAsync(firmwareUpgrades);
        }

        private IReadOnlyList<FirmwareUpgradeInfoBase> GetFirmwareUpgrades()
        {
            // Keeps the order of upgradeDevices and includes an entry only if some selected item
            // wraps the same Device; each entry targets LatestFirmwareVersion. Example: A, B, C
            // with C then B selected gives [B, C].
            return upgradeDevices
                .Where(upgradeDevice => UpgradableDevices.SelectedItems.Contains(item => item.Device == upgradeDevice.Device))
                .Select(upgradeDevice => new FirmwareUpgradeFromServerInfo(upgradeDevice.Device, upgradeDevice.FirmwareVersion, upgradeDevice.LatestFirmwareVersion, upgradeDevice.ProductType))
                .ToReadOnlyList();
        }

        private void UpgradableDevicePropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            UpdateSelection();
        }

        private void ToggleSelectAll()
        {
            // Snapshot taken first because setting IsSelected can run UpdateSelection and rewrite
            // IsAllSelected mid-loop. Example: with three Ready items and IsAllSelected true, the
            // first is cleared and the flag turns false; without the snapshot the other two would
            // be selected.
            bool isAllSelected = IsAllSelected;
            IReadOnlyList<IDeviceToggleButtonViewModel> readyUpgradableDevices = GetReadyUpgradableDevices();

            if (readyUpgradableDevices.Any())
            {
                foreach (IDeviceToggleButtonViewModel device in readyUpgradableDevices)
                {
                    device.IsSelected = !isAllSelected;
                }
            }
            else
            {
                // With no Ready item there is nothing to select, so only the flag flips; it
                // decides whether items are selected as they later become Ready.
                IsAllSelected = !IsAllSelected;
            }
        }

        private void SelectionStateChanged(object sender, SelectionStateChangedEventArgs args)
        {
            UpdateSelection();
        }

        private void UpdateAnyNvrToUpgrade()
        {
            AnyNvrToUpgrade = UpgradableDevices.Any(device => device.DeviceModelInfo.ProductType == ProductInfo.ProductType.PritaRo) ? Visibility.Visible : Visibility.Hidden;
        }

        private void UpdateSelection()
        {
            CanUpgrade = UpgradableDevices.Any(device => device.IsSelected);
            IReadOnlyList<IDeviceToggleButtonViewModel> readyUpgradableDevices = GetReadyUpgradableDevices();

            // With no Ready item IsAllSelected keeps its value, so the user's choice survives
            // until devices become Ready.
            if (readyUpgradableDevices.Any())
            {
                IsAllSelected = readyUpgradableDevices.All(device => device.IsSelected);
            }
        }

        /// <summary>
        /// A device that becomes Ready is selected only while select-all is on; any other new state
        /// clears its selection.
        /// </summary>
        private void OnDeviceStateChanged(object sender, DeviceStateChangedEventArgs deviceStateChangedEventArgs)
        {
            ((IDeviceToggleButtonViewModel)sender).IsSelected = IsAllSelected && deviceStateChangedEventArgs.NewState == DeviceState.Ready;
        }

        private IReadOnlyList<IDeviceToggleButtonViewModel> GetReadyUpgradableDevices()
        {
            return UpgradableDevices.Where(device => device.DeviceState == DeviceState.Ready).ToList();
        }
    }
}
