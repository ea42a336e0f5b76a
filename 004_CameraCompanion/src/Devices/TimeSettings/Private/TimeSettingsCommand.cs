/*
 * Shows the time settings dialog and applies the chosen NTP server to all devices. It loads the
 * current NTP summary behind a progress dialog, then creates a fresh view model, fills it from
 * that summary and shows the dialog. When the dialog is confirmed, it writes either the stored
 * default server or the entered custom address. Devices that failed are shown in an error dialog,
 * and then every camera is reconfigured. The view model field is replaced on each run and is read
 * by SetNtpServerAsync after the dialog closes.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;
using CameraCompanion.Recordings.ActionRules;
using Common.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Common.UI;
using CameraCompanion.Common.UI.Progress;
using Common.Settings;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class TimeSettingsCommand : AsyncCommandBase, ITimeSettingsCommand
    {
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IConfigurationService configurationService;
        private readonly IRestartRecordingsOperation restartRecordingsOperation;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly INtpConfigurationService ntpConfigurationService;
        private readonly Func<ITimeSettingsDialogViewModel> timeSettingsViewModelProvider;
        private readonly Func<IEnumerable<Device>, IErrorDialogExtendedViewModel> errorDialogProvider;

        /// <summary>
        /// Set at the start of each ExecuteAsync run; SetNtpServerAsync relies on it being the view
        /// model the user just edited.
        /// </summary>
        private ITimeSettingsDialogViewModel timeSettingsViewModel;

        public override string TrackName { get; } = "Time setting command";

        public TimeSettingsCommand(ICameraService cameraService,
            IViewService viewService,
            IProgressService progressService,
            IConfigurationService configurationService,
            IRestartRecordingsOperation restartRecordingsOperation,
            INtpServerSetting ntpServerSetting,
            INtpConfigurationService ntpConfigurationService,
            Func<ITimeSettingsDialogViewModel> timeSettingsViewModelProvider,
            Func<IEnumerable<Device>, IErrorDialogExtendedViewModel> errorDialogProvider)
        {
            this.cameraService = cameraService;
            this.viewService = viewService;
            this.progressService = progressService;
            this.configurationService = configurationService;
            this.restartRecordingsOperation = restartRecordingsOperation;
            this.ntpServerSetting = ntpServerSetting;
            this.ntpConfigurationService = ntpConfigurationService;
            this.timeSettingsViewModelProvider = timeSettingsViewModelProvider;
            this.errorDialogProvider = errorDialogProvider;
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            Log.Info("ControlEvent - Show Time Settings");

            // The load uses a default token, so it cannot be cancelled from here.
            var ntpSettings = await progressService.ShowProgressDialogAsync(
                ntpConfigurationService.GetNtpSettingsAsync(default),
                CameraCompanion.Properties.Resources.TimeSettings_Title,
                CameraCompanion.Properties.Resources.TimeSettings_GetMessage);

            timeSettingsViewModel = timeSettingsViewModelProvider();
            UpdateViewModel(ntpSettings);

            var dialogResult = viewService.ShowDialog<TimeSettingsDialog>(timeSettingsViewModel);
            // A null dialog result counts as cancel, the same as false, so nothing is written.
            if (dialogResult ?? false)
            {
                var updateResult = await progressService.ShowProgressDialogAsync(
                    SetNtpServerAsync(),
                    CameraCompanion.Properties.Resources.TimeSettings_Title,
                    CameraCompanion.Properties.Resources.TimeSettings_SetMessage);

                // A partial failure does not stop the run: the error dialog is shown and the
                // cameras are still reconfigured below.
                if (!updateResult.Successful)
                {
                    Log.Warn("Failed to update NTP settings on some cameras.");
                    ShowErrorDialog(updateResult.DevicesWithError);
                }

                // Every camera is reconfigured concurrently, with no completion action and the
                // restart recordings operation passed along. ConfigureAwait(false) lets the final
                // log run off the captured context.
                await Task.WhenAll(cameraService.Cameras.Select(camera => configurationService.ConfigureCameraAsync(camera, Actions.DoNothing, restartRecordingsOperation)).ToList()).ConfigureAwait(false);
                Log.Info($"{nameof(TimeSettingsCommand)} finished.");
            }
        }

        /// <summary>
        /// The command is enabled only while at least one camera is known.
        /// </summary>
        public override bool CanExecute(object parameter = null) => cameraService.Cameras.Any();

        private Task<NtpOperationResult> SetNtpServerAsync()
        {
            // Choosing the default writes the stored NTP server setting, not an address taken from
            // the dialog.
            var ntpAddressResult = timeSettingsViewModel.IsDefaultNtp 
                ? ntpServerSetting.Value 
                : timeSettingsViewModel.CustomNtpAddress;

            return ntpConfigurationService.SetNtpServerAsync(ntpAddressResult, default);
        }

        private void UpdateViewModel(NtpSettings ntpSettings)
        {
            // The radio flags are copied only when the summary is uniform; for a mixed or empty
            // summary the view model keeps the values its factory gave it.
            if(ntpSettings.IsAllCamerasUsingCustomNtp || ntpSettings.IsAllCamerasUsingDefaultNtp)
            {
                timeSettingsViewModel.IsDefaultNtp = ntpSettings.IsAllCamerasUsingDefaultNtp;
                timeSettingsViewModel.IsCustomNtp = ntpSettings.IsAllCamerasUsingCustomNtp;
                timeSettingsViewModel.IsAllSameCustomNtp = ntpSettings.IsAllCamerasUsingSameCustomNtp;
            }

            // A custom address is also offered for mixed setups, as long as the devices are not
            // all on the default server.
            if (!ntpSettings.IsAllCamerasUsingDefaultNtp && ntpSettings.CustomNtpAddress != null)
            {
                var ipValidator = new Common.UI.ValidationRules.NtpAddressValidator();
                var address = ntpSettings.CustomNtpAddress.Trim();
                // Only the first space-separated token is kept: " host1 host2 " is trimmed and
                // split to host1. An address that fails validation is not shown.
                address = address.Split(' ').First();
                if (ipValidator.Validate(address))
                {
                    timeSettingsViewModel.CustomNtpAddress = address;
                }
            }
        }

        private void ShowErrorDialog(IEnumerable<Device> devicesWithError)
        {
            viewService.ShowDialog<Common.UI.Progress.ErrorDialogExtended>(errorDialogProvider(devicesWithError));
        }
    }
}
