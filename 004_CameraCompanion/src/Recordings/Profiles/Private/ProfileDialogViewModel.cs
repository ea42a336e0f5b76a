using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using Common.Help;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Profiles.MotionSelection;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.Profiles.Private
{
    /// <summary>
    /// View model representing a the profile setting dialog.
    /// </summary>
    internal class ProfileDialogViewModel : HelpEnabledDialogViewModelBase, IProfileDialogViewModel
    {
        private readonly IViewService viewService;
        private readonly bool isMotionProfileSetting;
        
        /// <summary>
        /// Creates a new <see cref="ProfileDialogViewModel"/> instance.
        /// </summary>
        /// <param name="parameters">The parameters to use when creating the dialog.</param>
        /// <param name="viewService">Show dialogs.</param>
        /// <param name="helpService">Open help file for specific topic.</param>
        /// <param name="deviceFactory">Create devices.</param>
        /// <param name="scheduleControlViewModelProvider">Provides view models for the schedule control.</param>
        /// <param name="selectProvider">Provides view models for the profile quality control.</param>
        /// <param name="provider">Provides view models for motion settings control.</param>
        public ProfileDialogViewModel(ProfileDialogParameters parameters, 
            IViewService viewService,
            IHelpService helpService,
            IDeviceFactory deviceFactory,
            Func<ScheduleControlParameters, IScheduleControlViewModel> scheduleControlViewModelProvider,
            Func<ProfileSelectionControlParameters, IProfileSelectionControlViewModel> selectProvider,
            Func<MotionSelectionControlViewModelParameters, IMotionSelectionControlViewModel> provider)
            : base(parameters.RecordingType.IsMotionOrCustomType() ? HelpId.RecordingSettings_MotionProfileSetting : HelpId.RecordingSettings_ContinuousProfileSetting, helpService)
        {
            Parameter.RequiresNotNull(parameters);

            this.viewService = viewService;

            IsEnabled = parameters.IsEnabled;
            // Computed once; the dialog kind stays fixed even if the motion control later reports
            // a different motion type.
            isMotionProfileSetting = parameters.RecordingType.IsMotionOrCustomType();

            // The device is created before the schedule control parameters because that control
            // needs it.
            var device = deviceFactory.Create(parameters.SerialNumber);

            this.ScheduleControlViewModel = scheduleControlViewModelProvider(new ScheduleControlParameters(parameters.Schedules, parameters.ActiveScheduleIds, device, parameters.Camera, parameters.AdditionalActiveScheduleIds, parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice));
            // All three child view models come from the same parameters, so the dialog's results
            // are read from these children and not from the parameters.
            this.ProfileSelectionControlViewModel = selectProvider(new ProfileSelectionControlParameters(parameters.Camera, parameters.SelectedStreamProfile, parameters.AvailableProfiles, parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice));            MotionSelectionControlViewModel = provider(new MotionSelectionControlViewModelParameters(parameters.Camera, parameters.HasApplicationSupport, parameters.HasVmd3Support, parameters.HasVmd4Support, parameters.HasPirSupport, parameters.RecordingType));
        }

        /// <summary>
        /// Gets the title for this dialog
        /// </summary>
        public string Title
        {
            get
            {
                if (isMotionProfileSetting)
                {
                    return Properties.Resources.MotionProfileDialog_Title;
                }
                return Properties.Resources.ContinuousProfileDialog_Title;
            }
        }

        /// <summary>
        /// The control view model controlling stream profile and video settings.
        /// </summary>
        public IProfileSelectionControlViewModel ProfileSelectionControlViewModel { get; }

        /// <summary>
        /// Gets the view model controlling motion settings.
        /// </summary>
        public IMotionSelectionControlViewModel MotionSelectionControlViewModel { get; }

        /// <summary>
        /// Gets the selected stream profile.
        /// </summary>
        public Media.StreamProfiles.StreamProfile StreamProfile => ProfileSelectionControlViewModel.SelectedStreamProfile.Profile;

        /// <summary>
        /// Gets the checkbox "Record metadata" message string.
        /// </summary>
        public string CheckBoxMessage
        {
            get
            {
                if (isMotionProfileSetting)
                {
                    return Properties.Resources.MotionProfileDialog_CheckBoxMessage;
                }
                return Properties.Resources.ContinuousProfileDialog_CheckBoxMessage;
            }
        }

        /// <summary>
        /// Gets or sets whether this profile should be enabled by default.
        /// </summary>
        public bool IsEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// The control view model controlling schedules.
        /// </summary>
        public IScheduleControlViewModel ScheduleControlViewModel
        {
            get => Get<IScheduleControlViewModel>();
            private set => Set(value);
        }

        /// <inheritdoc cref="IProfileDialogViewModel.IsSchedulesChecked"/>
        public bool IsSchedulesChecked => ScheduleControlViewModel.IsSchedulesChecked;

        /// <inheritdoc cref="IProfileDialogViewModel.EditedSchedules"/>
        public IEnumerable<ScheduleEdit> EditedSchedules => ScheduleControlViewModel.ScheduleEdits;

        /// <summary>
        /// Gets the view model for the video settings dialog.
        /// </summary>
        public Settings.IVideoSettingsDialogViewModel VideoSettingsDialogViewModel => ProfileSelectionControlViewModel.VideoSettingsDialogViewModel;

        /// <inheritdoc cref="IProfileDialogViewModel.Schedules"/>
        public IEnumerable<WeeklySchedule> Schedules => ScheduleControlViewModel.Schedules.Select(scheduleViewModel => scheduleViewModel.Schedule);

        /// <inheritdoc cref="IProfileDialogViewModel.ActiveScheduleIds"/>
        public IEnumerable<string> ActiveScheduleIds => ScheduleControlViewModel.Schedules.Where(scheduleViewModel => scheduleViewModel.IsActive).Select(scheduleViewModel => scheduleViewModel.Id);

        /// <inheritdoc cref="IProfileDialogViewModel.IsSchedulesUpdated"/>
        public bool IsSchedulesUpdated => ScheduleControlViewModel.IsSchedulesUpdated;

        /// <inheritdoc cref="IProfileDialogViewModel.SelectedRecordingType"/>
        public RecordingType SelectedRecordingType
        {
            get
            {
                if (isMotionProfileSetting)
                {
                    // For a motion dialog the motion control decides the final type; any other
                    // dialog always returns Continuous.
                    return MotionSelectionControlViewModel.GetSelectedRecordingType();
                }

                return RecordingType.Continuous;
            }
        }

        /// <summary>
        /// Gets if the motion selection control should be hidden (or collapsed).
        /// </summary>
        public Visibility MotionSelectionVisibility
        {
            get
            {
                if (isMotionProfileSetting)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Handles the OK changed event.
        /// </summary>
        protected override bool OnOk()
        {
            // The missing-schedule warning applies only when schedules are checked and the profile
            // is enabled; with schedules unchecked or the profile disabled, OK always closes.
            if (ScheduleControlViewModel.IsSchedulesChecked)
            {
                if (!ScheduleControlViewModel.Schedules.Any(schedule => schedule.IsActive) && IsEnabled)
                {
                    viewService.ShowMessageBox(this, Properties.Resources.Schedule_SelectScheduleWarning, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Returning false keeps the dialog open so the user can activate a schedule or
                    // clear the enabled box.
                    return false;
                }
            }
            return true;
        }
    }
}
