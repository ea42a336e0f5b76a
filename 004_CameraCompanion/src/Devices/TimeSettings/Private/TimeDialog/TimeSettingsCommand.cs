/*
 * Shows a time settings dialog for the cameras and applies the NTP server the user picks.
 * ExecuteAsync loads the current NTP settings behind a progress dialog, creates a new view model
 * and fills it through UpdateViewModel, then shows the dialog modally. If the user confirms,
 * SetNtpServerAsync sends the chosen server behind a second progress dialog. Devices that fail are
 * listed in an error dialog, and then every camera is reconfigured with the restart-recordings
 * operation. The view model field is shared by these methods, so it must be created before
 * UpdateViewModel or SetNtpServerAsync run.
 */
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Common.UI.ValidationRules;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using Common.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.TimeDialog
{
    internal class TimeSettingsCommand : AsyncCommandBase, ITimeSettingsCommand
    {
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IConfigurationService configurationService;
        private readonly IRestartRecordingsOperation restartRecordingsOperation;
        private readonly INtpServerSetting ntpServerSetting;
        private readonly ITimeSettingsDialogService ntpConfigurationService;
        private readonly Func<ITimeSettingsDialogViewModel> timeSettingsViewModelProvider;
        private readonly Func<IEnumerable<Device>, IErrorDialogExtendedViewModel> errorDialogProvider;
        /// <summary>
        /// Replaced on each execution. UpdateViewModel and SetNtpServerAsync read it, so they
        /// depend on ExecuteAsync having assigned it first.
        /// </summary>
        private ITimeSettingsDialogViewModel timeSettingsViewModel;

        public override string TrackName { get; } = "Time setting command";

        public TimeSettingsCommand(ICameraService cameraService, IViewService viewService, IProgressService progressService,
                                   IConfigurationService configurationService, IRestartRecordingsOperation restartRecordingsOperation,
                                   INtpServerSetting ntpServerSetting, ITimeSettingsDialogService ntpConfigurationService,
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
            Log.Info("ControlEvent - Show time settings");

            // No token source backs this, so neither loading nor saving the NTP settings can be
            // cancelled from this command.
            CancellationToken ct = CancellationToken.None;
            NtpSettings ntpSettings = await progressService.ShowProgressDialogAsync(ntpConfigurationService.GetNtpSettingsAsync(ct),
                                                                        Resources.TimeSettings_Title, Resources.TimeSettings_GetMessage);
            // A new view model is made on every run, so choices from an earlier dialog do not
            // carry over.
            timeSettingsViewModel = timeSettingsViewModelProvider();
            UpdateViewModel(ntpSettings);
            // Saving happens only for an explicit true; both false and null skip it.
            bool? dialogResult = viewService.ShowDialog<TimeSettingsDialog>(timeSettingsViewModel);

            if (dialogResult == true)
            {
                // SetNtpServerAsync runs after the dialog has closed, so it reads the user's final
                // choice from the view model.
                NtpOperationResult result = await progressService.ShowProgressDialogAsync(SetNtpServerAsync(), Resources.TimeSettings_Title, Resources.TimeSettings_SetMessage);
                if (!result.Successful)
                {
                    Log.Warn("Failed to update NTP settings on some cameras.");
                    // The command does not stop after the error dialog, so the cameras that failed
                    // are reconfigured too.
                    ShowErrorDialog(result.DevicesWithError);
                }

                // All reconfigurations start together. Task.WhenAll waits for every one of them
                // before any exception is rethrown.
                var tasks = cameraService.Cameras.Select(camera => configurationService.ConfigureCameraAsync(camera, Actions.DoNothing, restartRecordingsOperation)).ToList();
                // Because of ConfigureAwait(false), the final log line may run off the calling
                // context.
                await Task.WhenAll(tasks).ConfigureAwait(false);

                Log.Info($"{nameof(TimeSettingsCommand)} finished.");
            }
        }

        public override bool CanExecute(object parameter = null)
        {
            // The command is enabled only when at least one camera exists.
            return cameraService.Cameras.Any();
        }

        private Task<NtpOperationResult> SetNtpServerAsync()
        {
            // Selecting the default uses the configured server setting; otherwise the custom
            // address goes through as entered.
            string ntpAddress = timeSettingsViewModel.IsDefaultNtp ? ntpServerSetting.Value : timeSettingsViewModel.CustomNtpAddress;
            return ntpConfigurationService.SetNtpServerAsync(ntpAddress, new CancellationToken());
        }

        private void UpdateViewModel(NtpSettings ntpSettings)
        {
            // The radio flags are set only when every camera agrees. With mixed settings the new
            // view model keeps its own defaults.
            if ((ntpSettings.IsAllCamerasUsingCustomNtp || ntpSettings.IsAllCamerasUsingDefaultNtp))
            {
                timeSettingsViewModel.IsDefaultNtp = ntpSettings.IsAllCamerasUsingDefaultNtp;
                timeSettingsViewModel.IsCustomNtp = ntpSettings.IsAllCamerasUsingCustomNtp;
                timeSettingsViewModel.IsAllSameCustomNtp = ntpSettings.IsAllCamerasUsingSameCustomNtp;
            }

            // A reported custom address is prefilled whenever the cameras are not all on the
            // default, including the mixed case.
            if (!ntpSettings.IsAllCamerasUsingDefaultNtp && ntpSettings.CustomNtpAddress != null)
            {
                var ntpAddressValidator = new NtpAddressValidator();
                var ntpCust = ntpSettings.CustomNtpAddress.Trim();
                // Trimming first keeps a leading space from producing an empty first token. The
                // value then keeps only its first space-separated word, so "A B" becomes "A".
                ntpCust = ntpCust.Split(' ').First();
                // If the token fails validation, the view model's address is left unchanged.
                if (ntpAddressValidator.Validate(ntpCust))
                {
                    timeSettingsViewModel.CustomNtpAddress = ntpCust;
                }
            }
        }

        private void ShowErrorDialog(IEnumerable<Device> devicesWithError)
        {
            // The error view model is built from the devices that reported errors.
            viewService.ShowDialog<ErrorDialogExtended>(errorDialogProvider(devicesWithError));
        }
    }
}
