using System;
using System.Globalization;
using Axis.UI.Mvvm;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.ToolBar;

namespace CameraCompanion.Recordings.Timeline.Private.GoToTime
{
    /// <summary>
    /// On OK the typed time of day is taken on the date shown in the date picker and the timeline
    /// moves there.
    /// </summary>
    internal class GoToTimeDialogViewModel : ExtendedDialogViewModelBase, IGoToTimeDialogViewModel
    {
        private readonly ITimelineService timelineService;
        private readonly IDatePickerControlViewModel datePickerControlViewModel;

        public GoToTimeDialogViewModel(ITimelineService timelineService, IDatePickerControlViewModel datePickerControlViewModel)
        {
            this.timelineService = timelineService;
            this.datePickerControlViewModel = datePickerControlViewModel;
            RegisterValidators(() => TimeText, new TimeOfDayRule());
        }

        public string TimeText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        protected override bool OnOk()
        {
            timelineService.Position = datePickerControlViewModel.CurrentDate.Date + TimeOfDayRule.Parse(TimeText).Value;
            return true;
        }

        private class TimeOfDayRule : IValidationRule
        {
            public string ErrorMessage => Resources.JumpToTimeValidationError;

            public static TimeSpan? Parse(string text)
            {
                // A time of day as the user's culture writes it, e.g. 14:30 or 2:30:15 PM.
                return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out var time) && time.Date == DateTime.MinValue.Date
                    ? time.TimeOfDay
                    : (TimeSpan?)null;
            }

            public bool Validate(object value) => Parse(value as string).HasValue;
        }
    }
}
