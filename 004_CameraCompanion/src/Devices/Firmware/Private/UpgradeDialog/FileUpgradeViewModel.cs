/*
 * Lets the user upgrade devices from a local firmware file. On load the file matcher reports which
 * devices fit the file, and each match becomes a selectable item; unreadable or unmatched files
 * are reported through ErrorMessage. Select-all, selection tracking and selection on reaching
 * Ready follow the same rules as AvailableUpgradesViewModel. Because item property changes are not
 * subscribed, UpdateSelection runs only on load and on collection selection changes.
 * UpgradeDevicesAsync turns the current selection into upgrade requests for the file.
 */
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using Common;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class FileUpgradeViewModel : ViewModelBase, IUpgradeContentViewModel
    {
        private readonly string firmwareFilePath;
        private readonly IFirmwareUpgradeService firmwareUpgradeService;
        private readonly IFirmwareFileMatcher firmwareFileMatcher;
        private readonly IDeviceButtonFactory deviceButtonFactory;

        public bool CanUpgrade
        {
            get { return Get<bool>(); }

            private set { Set(value); }
        }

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

        public string ErrorMessage
        {
            get { return Get<string>(); }

            private set { Set(value); }
        }

        public Visibility ErrorMessageVisibility
        {
            get { return Get<Visibility>(); }

            private set { Set(value); }
        }

        /// <summary>
        /// Formatted with the file's firmware version; it stays unset when the matcher returns
        /// FileError.
        /// </summary>
        public string UpdateFileInfo
        {
            get { return Get<string>(); }

            private set { Set(value); }
        }

        public FileUpgradeViewModel(string firmwareFilePath, IFirmwareUpgradeService firmwareUpgradeService, IFirmwareFileMatcher firmwareFileMatcher, IDeviceButtonFactory deviceButtonFactory)
        {
            this.firmwareFilePath = firmwareFilePath;
            this.firmwareUpgradeService = firmwareUpgradeService;
            this.firmwareFileMatcher = firmwareFileMatcher;
            this.deviceButtonFactory = deviceButtonFactory;
            UpgradableDevices = new SelectableCollection<IDeviceToggleButtonViewModel>();
            SelectAllCommand = new RelayCommand(ToggleSelectAll);
            ErrorMessageVisibility = Visibility.Collapsed;
            AnyNvrToUpgrade = Visibility.Collapsed;
        }

        public override async Task OnLoadedAsync()
        {
            try
            {
                // If the matcher throws, the list keeps its previous items; exceptions other than
                // the two caught below leave the method before base.OnLoadedAsync runs.
                var matchInfo = await firmwareFileMatcher.GetMatchingDevicesAsync(firmwareFilePath);
                UpgradableDevices.Clear();
                UpgradableDevices.AddRange(deviceButtonFactory.CreateViewModels(matchInfo.MatchingDevices));

                if (matchInfo != DevicesMatchingFirmwareFileInfo.FileError)
                {
                    UpdateFileInfo = Resources.FirmwareFile_FileInfo.FormatUI(matchInfo.FirmwareFileInfo.FirmwareVersion);
                }

                // Only state changes are subscribed here, so an item's IsSelected change reaches
                // UpdateSelection only through the collection's SelectionChanged.
                foreach (IDeviceToggleButtonViewModel upgradableDevice in UpgradableDevices)
                {
                    upgradableDevice.DeviceStateChanged += OnDeviceStateChanged;
                }

                UpdateAnyNvrToUpgrade();
                UpdateSelection();
                // Forced true after UpdateSelection, so devices reaching Ready later are selected
                // by OnDeviceStateChanged.
                IsAllSelected = true;
                // The text is always set, but it only shows when no device matched or the file could not be read.
                ErrorMessage = matchInfo != DevicesMatchingFirmwareFileInfo.FileError ? Resources.FirmwareFile_NoCameras : Resources.FirmwareFile_FormatError;
                // Example: a readable file matching no device shows NoCameras; FileError shows
                // FormatError; a readable file with two matches keeps the text Collapsed.
                ErrorMessageVisibility = matchInfo.MatchingDevices.IsEmpty() || matchInfo == DevicesMatchingFirmwareFileInfo.FileError ? Visibility.Visible : Visibility.Collapsed;

                // Attached last, so the fill and flag changes above run no handler; after a caught
                // exception it is never attached.
                UpgradableDevices.SelectionChanged += SelectionStateChanged;
            }
            catch (UnrecognizedFormatException ex)
            {
                Log.Warn($"Invalid firmware file format. {ex}");
                // The message is shown after either exception.
                ErrorMessage = Resources.FirmwareFile_FormatError;
                ErrorMessageVisibility = Visibility.Visible;
            }
            catch (IOException ex)
            {
                Log.Warn($"File {firmwareFilePath} could not be opened. {ex}");
                ErrorMessage = Resources.FirmwareFile_IOError;
                ErrorMessageVisibility = Visibility.Visible;
            }

            // Reached after success or after either caught exception, so the base load step still
            // runs for a bad file.
            await base.OnLoadedAsync();
        }

        public override void OnUnloaded()
        {
            foreach (IDeviceToggleButtonViewModel upgradableDevice in UpgradableDevices)
            {
                upgradableDevice.DeviceStateChanged -= OnDeviceStateChanged;
            }

            UpgradableDevices.SelectionChanged -= SelectionStateChanged;
            base.OnUnloaded();
        }

        public Task UpgradeDevicesAsync()
        {
            // Built straight from SelectedItems, using each device's current firmware version and
            // the file path; no target version is passed here.
            IReadOnlyList<FirmwareUpgradeInfoBase> firmwareUpgrades =
                UpgradableDevices.SelectedItems.Select(toggleButtonViewModel => new FirmwareUpgradeFromLocalFileInfo(toggleButtonViewModel.Device, toggleButtonViewModel.DeviceModelInfo.FirmwareVersion,
                                                                                      firmwareFilePath, toggleButtonViewModel.DeviceModelInfo.ProductType)).ToReadOnlyList();

            return firmwareUpgradeService.UpgradeAsync(firmwareUpgrades);
        }

        private void ToggleSelectAll()
        {
            // Snapshot before the loop: setting IsSelected may raise SelectionChanged, whose
            // UpdateSelection rewrites IsAllSelected, and every Ready item must get the same
            // value.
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
                // With no Ready item only the flag flips, which decides whether items are selected
                // as they become Ready.
                IsAllSelected = !IsAllSelected;
            }
        }

        private void SelectionStateChanged(object sender, SelectionStateChangedEventArgs args)
        {
            UpdateSelection();
        }

        private void UpdateAnyNvrToUpgrade()
        {
            // Collapsed when no item's product type is PritaRo, so the element takes no layout
            // space.
            AnyNvrToUpgrade = UpgradableDevices.Any(device => device.DeviceModelInfo.ProductType == ProductInfo.ProductType.PritaRo) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateSelection()
        {
            CanUpgrade = UpgradableDevices.Any(device => device.IsSelected);
            IReadOnlyList<IDeviceToggleButtonViewModel> readyUpgradableDevices = GetReadyUpgradableDevices();

            // Without Ready items IsAllSelected keeps its value, preserving the choice for devices
            // not yet Ready.
            if (readyUpgradableDevices.Any())
            {
                IsAllSelected = readyUpgradableDevices.All(device => device.IsSelected);
            }
        }

        /// <summary>
        /// Example: with select-all on, an item switching to Ready is selected, and switching to
        /// any other state deselects it.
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
