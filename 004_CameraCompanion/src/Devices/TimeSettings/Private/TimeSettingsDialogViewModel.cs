/*
 * View model for the time settings dialog. It tracks whether the default or a custom NTP server is
 * chosen, along with the custom address, and validates that one option is picked. Confirming with
 * OK asks for confirmation through a warning box before base handling runs. The set-time command
 * also warns first. It then runs a sync of all devices under a progress dialog and ends with a
 * success message or an error dialog listing the failed cameras.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Common.UI.ValidationRules;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class TimeSettingsDialogViewModel : HelpEnabledDialogViewModelBase, ITimeSettingsDialogViewModel
    {
        private readonly IViewService viewService;
        private readonly ITimeSyncService timeSyncService;
        private readonly IProgressService progressService;
        private readonly Func<IEnumerable<Camera>, IErrorDialogViewModel> errorDialogProvider;

        public TimeSettingsDialogViewModel(IViewService viewService, IHelpService helpService, ITimeSyncService timeSyncService, IProgressService progressService, Func<IEnumerable<Camera>, IErrorDialogViewModel> errorDialogProvider)
            : base(HelpId.TimeSettingsSetupDialog, helpService)
        {
            this.viewService = viewService;
            this.timeSyncService = timeSyncService;
            this.progressService = progressService;
            this.errorDialogProvider = errorDialogProvider;

            // The command runs SyncTimeOnAllCameras, which performs its own Yes/No confirmation
            // before syncing.
            SetTimeCommand = new RelayCommand(SyncTimeOnAllCameras);

            RegisterValidators(() => CustomNtpAddress, () => IsCustomNtp, new NtpAddressValidator());
            // Each option's validator checks the other option. With both false, both properties
            // are invalid; once either is true, both pass.
            RegisterValidators(() => IsDefaultNtp, new SelectedValueValidator(() => IsCustomNtp)); // Default server
            RegisterValidators(() => IsCustomNtp, new SelectedValueValidator(() => IsDefaultNtp)); // Custom server
        }

        public static string InfoMessageText => Resources.TimeSettings_InfoMessage;

        public ICommand SetTimeCommand { get; }

        public bool IsDefaultNtp
        {
            get => Get<bool>();
            set
            {
                Set(value);

                // Notifying every property makes bindings and validation re-evaluate the paired
                // option too, whose validity depends on this value.
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsCustomNtp
        {
            get => Get<bool>();
            set
            {
                Set(value);

                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// This is a plain auto-property with no change notification. It is read only in OnLoaded,
        /// so it has to be set before the dialog loads.
        /// </summary>
        public bool IsAllSameCustomNtp { get; set; }

        public string CustomNtpAddress
        {
            get => Get<string>();
            set => Set(value);
        }

        public Visibility WarningVisibility
        {
            get => Get<Visibility>();
            private set => Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // && binds tighter than ||. The warning is visible when neither option is set, or when
            // custom is set but IsAllSameCustomNtp is false. IsDefaultNtp true alone gives Hidden.
            WarningVisibility = !IsCustomNtp && !IsDefaultNtp || (IsCustomNtp && !IsAllSameCustomNtp) ?
                Visibility.Visible :
                Visibility.Hidden;
        }

        protected override bool OnOk()
        {
            // Short-circuit evaluation means base.OnOk runs only after a Yes answer; No returns
            // false without calling it.
            return ShowWarningDialog(false) == MessageBoxResult.Yes && base.OnOk();
        }

        private void SyncTimeOnAllCameras()
        {
            if (ShowWarningDialog(true) != MessageBoxResult.Yes)
            {
                return;
            }

            // default passes CancellationToken.None, so the sync cannot be cancelled from here.
            var syncTask = timeSyncService.SyncAllDevicesAsync(default);
            progressService.ShowProgressDialog(this, syncTask, Resources.TimeSettings_Title, Resources.TimeSettings_SyncMessage);

            // Reading Result waits for the task if it has not finished, and surfaces a failure as
            // AggregateException. An empty set of results counts as successful.
            if (syncTask.Result.IsSuccessful)
            {
                Log.Info("Successfully synced all cameras.");
                viewService.ShowMessageBox(this, Resources.TimeSettings_UpdatedMessage, Resources.TimeSettings_Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                Log.Info("Failed to synchronize manually on some cameras.");
                ShowErrorDialog(syncTask.Result.FailedCameras);
            }
        }

        private MessageBoxResult ShowWarningDialog(bool isManual)
        {
            // isManual selects the warning text for the set-time command; OK uses the general
            // warning.
            var message = isManual ? Resources.TimeSettings_ManualWarningMessage : Resources.TimeSettings_WarningMessage;
            // Regex.Unescape converts escape sequences stored in the resource text, such as \n,
            // into real characters before display.
            return viewService.ShowMessageBox(this, Regex.Unescape(message), Resources.TimeSettings_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
        }

        private void ShowErrorDialog(IEnumerable<Camera> camerasWithError)
        {
            // The provider builds the error dialog's view model from the failed cameras.
            viewService.ShowDialog<ErrorDialog>(this, errorDialogProvider(camerasWithError));
        }
    }
}
