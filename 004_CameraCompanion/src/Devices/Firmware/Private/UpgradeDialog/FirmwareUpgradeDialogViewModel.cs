/*
 * Backs the firmware upgrade dialog. It holds the content view model that is currently shown,
 * creates the file link on first access and, when OK is pressed, asks the user to confirm before
 * starting the upgrade in the background. The dialog then returns without waiting for the upgrade
 * to finish.
 */
using System;
using System.Windows;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    [SingleInstance]
    internal class FirmwareUpgradeDialogViewModel : HelpEnabledDialogViewModelBase, IFirmwareUpgradeDialogViewModel
    {
        private readonly IViewService viewService;
        private readonly Lazy<SelectFileLinkViewModel> selectFileLinkViewModel;

        /// <summary>
        /// The file link is made when the dialog first shows it: it opens the file content through
        /// the firmware dialog service, which holds this dialog.
        /// </summary>
        public FirmwareUpgradeDialogViewModel(
            IHelpService helpService,
            IViewService viewService,
            Lazy<SelectFileLinkViewModel> selectFileLinkViewModel)
            : base(HelpId.FirmwareUpgradeDialog, helpService)
        {
            this.viewService = viewService;
            this.selectFileLinkViewModel = selectFileLinkViewModel;
        }

        public SelectFileLinkViewModel SelectFileLinkViewModel => selectFileLinkViewModel.Value;

        public IUpgradeContentViewModel UpgradeContentViewModel
        {
            get => Get<IUpgradeContentViewModel>();
            set => Set(value);
        }

        /// <summary>
        /// The result of base.OnOk is ignored. This returns false unless the user answers Yes, and
        /// no upgrade starts in that case.
        /// </summary>
        protected override bool OnOk()
        {
            base.OnOk();
            MessageBoxResult confirmationsResult = this.viewService.ShowMessageBox(
                Resources.FirmwareUpgradeConfirmation_Text.FormatUI(),
                Resources.FirmwareUpgradeConfirmation_Title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (confirmationsResult != MessageBoxResult.Yes)
            {
                return false;
            }

            Log.Info("ControlEvent - Upgrade clicked");
            // Not awaited, so OnOk returns true at once. UpgradeContentViewModel is read when the
            // task runs, not when OK is pressed.
            LongRunningTask.Run(() => this.UpgradeContentViewModel.UpgradeDevicesAsync()).FailOnFaulted();

            return true;
        }
    }
}
