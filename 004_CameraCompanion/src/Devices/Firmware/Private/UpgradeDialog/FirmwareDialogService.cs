/*
 * Opens the firmware upgrade dialog and decides what it shows. ShowDialogAsync fetches the
 * available upgrades behind a progress dialog. It then sets the dialog view model's content to a
 * no-contact, no-upgrades or available-upgrades view model before showing the dialog.
 * ShowFirmwareFileContent swaps that content for a file-based view model. Both paths set the one
 * dialog view model given at construction, so content set by either replaces the other's.
 */
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class FirmwareDialogService : IFirmwareDialogService
    {
        private readonly IFirmwareUpgradeDialogViewModel firmwareUpgradeDialogViewModel;
        private readonly IFirmwareUpgradeInfoService firmwareUpgradeInfoService;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        /// <summary>
        /// Factory delegates: each content view model comes from one of them, with the file path or
        /// upgrade list as its argument.
        /// </summary>
        private readonly Func<string, FileUpgradeViewModel> firmwareFileViewModelProvider;
        private readonly Func<NoContactViewModel> noContactViewModelProvider;
        private readonly Func<NoUpgradesViewModel> noUpdatesAvailableViewModelProvider;
        private readonly Func<IReadOnlyList<FirmwareUpgradeDevice>, AvailableUpgradesViewModel> availableUpdatesViewModelProvider;

        public FirmwareDialogService(IFirmwareUpgradeDialogViewModel firmwareUpgradeDialogViewModel, IFirmwareUpgradeInfoService firmwareUpgradeInfoService, IViewService viewService, IProgressService progressService, Func<string, FileUpgradeViewModel> firmwareFileViewModelProvider, Func<NoContactViewModel> noContactViewModelProvider, Func<NoUpgradesViewModel> noUpdatesAvailableViewModelProvider, Func<IReadOnlyList<FirmwareUpgradeDevice>, AvailableUpgradesViewModel> availableUpdatesViewModelProvider)
        {
            this.firmwareUpgradeDialogViewModel = firmwareUpgradeDialogViewModel;
            this.firmwareUpgradeInfoService = firmwareUpgradeInfoService;
            this.viewService = viewService;
            this.progressService = progressService;
            this.availableUpdatesViewModelProvider = availableUpdatesViewModelProvider;
            this.firmwareFileViewModelProvider = firmwareFileViewModelProvider;
            this.noContactViewModelProvider = noContactViewModelProvider;
            this.noUpdatesAvailableViewModelProvider = noUpdatesAvailableViewModelProvider;
        }


        public async Task ShowDialogAsync()
        {
            Log.Info("ControlEvent - ShowDialogAsync.");

            IReadOnlyList<FirmwareUpgradeDevice> availableUpgrades = await CheckAvailableUpdatesAsync();
            // Content is set before ShowDialog, so the dialog opens with it in place.
            firmwareUpgradeDialogViewModel.UpgradeContentViewModel = CreateContent(availableUpgrades);

            Log.Info("Showing firmware dialog.");
            bool? dialogResult = viewService.ShowDialog<FirmwareUpgradeDialog>(firmwareUpgradeDialogViewModel);
            // dialogResult is a nullable bool, so the log shows True, False or an empty value.
            Log.Info($"Firmware dialog closed: {dialogResult}.");
        }

        public void ShowFirmwareFileContent(string filePath)
        {
            Log.Info("ControlEvent - ShowFirmwareFileContent.");

            firmwareUpgradeDialogViewModel.UpgradeContentViewModel = firmwareFileViewModelProvider(filePath);
        }

        private async Task<IReadOnlyList<FirmwareUpgradeDevice>> CheckAvailableUpdatesAsync()
        {
            // The task from GetAvailableUpgradesAsync is passed to the progress service, which
            // shows the title and checking text for it; its result is returned.
            return await progressService.ShowProgressDialogAsync(firmwareUpgradeInfoService.GetAvailableUpgradesAsync(), Resources.FirmwareUpgradeConfirmation_Title, Resources.FirmwareUpgrade_Checking);
        }

        private IUpgradeContentViewModel CreateContent(IReadOnlyList<FirmwareUpgradeDevice> availableUpgrades)
        {
            // Checked before the list, so a Failed check shows no-contact even if upgrades were
            // returned. Example: Failed with two devices gives NoContactViewModel, and any other
            // state with zero devices gives NoUpgradesViewModel.
            if (firmwareUpgradeInfoService.FirmwareUpgradeCheckState == FirmwareUpgradeCheckState.Failed)
            {
                return noContactViewModelProvider();
            }

            if (availableUpgrades.IsEmpty())
            {
                return noUpdatesAvailableViewModelProvider();
            }

            return availableUpdatesViewModelProvider(availableUpgrades);
        }
    }
}
