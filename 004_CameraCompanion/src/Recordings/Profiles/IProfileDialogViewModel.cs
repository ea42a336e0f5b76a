/*
 * Recording profile dialog view model. It gathers schedules and the active schedule ids, a stream
 * profile, the recording type, and child view models for video settings, motion selection,
 * schedules and profile selection.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Profiles.MotionSelection;
using CameraCompanion.Recordings.Profiles.Private;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Recordings.Schedules;
using System.Collections.Generic;
using System.Windows;

namespace CameraCompanion.Recordings.Profiles
{
    internal interface IProfileDialogViewModel : IExtendedDialogViewModelBase
    {
        bool IsSchedulesChecked { get; }
        IEnumerable<WeeklySchedule> Schedules { get; }
        IEnumerable<string> ActiveScheduleIds { get; }

        StreamProfile StreamProfile { get; }

        RecordingType SelectedRecordingType { get; }

        bool IsSchedulesUpdated { get; }
        /// <summary>
        /// IsEnabled is the only member of this contract that has a setter.
        /// </summary>
        bool IsEnabled { get; set; }
        /// <summary>
        /// Edited schedules are exposed separately from Schedules, alongside the IsSchedulesUpdated
        /// flag.
        /// </summary>
        IEnumerable<ScheduleEdit> EditedSchedules { get; }
        IVideoSettingsDialogViewModel VideoSettingsDialogViewModel { get; }
        string Title { get; }
        IMotionSelectionControlViewModel MotionSelectionControlViewModel { get; }
        string CheckBoxMessage { get; }
        IScheduleControlViewModel ScheduleControlViewModel { get; }
        Visibility MotionSelectionVisibility { get; }
        IProfileSelectionControlViewModel ProfileSelectionControlViewModel { get; }
    }
}
