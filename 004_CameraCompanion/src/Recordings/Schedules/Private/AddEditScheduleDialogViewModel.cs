/*
 * Backs the dialog that creates a new weekly recording schedule on a device or edits an existing
 * one. The text boxes and sliders both write the start and end times into TimeSpan fields. The raw
 * typed text is kept separately, so invalid input stays visible to validation. The constructor
 * builds the weekday list, seeds values from the schedule being edited or from defaults, then
 * registers validators. On OK it checks the name against the other schedules, saves through the
 * schedule service behind a progress dialog, and exposes the saved schedule, with the device's id,
 * through NewSchedule.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using global::Common.Help;
    using CameraCompanion.Common.UI.Progress;
    using CameraCompanion.Devices;
    using CameraCompanion.Properties;

    internal class AddEditScheduleDialogViewModel : HelpEnabledDialogViewModelBase, IAddEditScheduleDialogViewModel
    {
        private static readonly TimeSpan DefaultStartTime = new TimeSpan(8, 0, 0);
        private static readonly TimeSpan DefaultEndTime = new TimeSpan(17, 0, 0);
        private static readonly TimeSpan StartOfDay = new TimeSpan(0, 0, 0);
        /// <summary>
        /// One whole day. It is saved as the end when the entire day is chosen, and
        /// SetExistingValues recognises it through EndTime.Days == 1.
        /// </summary>
        private static readonly TimeSpan EndOfDay = new TimeSpan(1, 0, 0, 0);

        private readonly Device device;
        private readonly IRecordScheduleService scheduleService;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IDayOfWeekNameBuilder dayOfWeekNameBuilder;
        private readonly DateTimeValidator dateTimeValidator;
        /// <summary>
        /// Null when adding. When set, the dialog is in edit mode, which changes the title, the
        /// initial values, the duplicate-name check and the save path.
        /// </summary>
        private readonly WeeklySchedule scheduleToUpdate;
        /// <summary>
        /// The schedules the caller already lists; they are used only to detect a duplicate name.
        /// </summary>
        private readonly IEnumerable<SelectableScheduleViewModel> schedules;

        private TimeSpan startTime;
        private TimeSpan endTime;
        /// <summary>
        /// Raw text last typed or produced by a slider. While null, the getters format the TimeSpan
        /// instead, so an invalid entry is shown and validated as typed while the TimeSpan keeps
        /// its last valid value.
        /// </summary>
        private string endTimeString;
        private string startTimeString;

        public AddEditScheduleDialogViewModel(AddEditScheduleDialogParameters parameters, IHelpService helpService, IRecordScheduleService scheduleService, IViewService viewService, IProgressService progressService, IDayOfWeekNameBuilder dayOfWeekNameBuilder)
            : base(HelpId.SchedulesDialog, helpService)
        {
            Parameter.RequiresNotNull(parameters);
            this.device = parameters.Device;
            this.scheduleToUpdate = parameters.ScheduleToUpdate;
            this.schedules = parameters.Schedules;
            this.scheduleService = scheduleService;
            this.viewService = viewService;
            this.progressService = progressService;
            this.dayOfWeekNameBuilder = dayOfWeekNameBuilder;
            // Weekdays must exist before SetInitialValues selects days in it, and
            // dayOfWeekNameBuilder must already be assigned for the labels.
            this.Weekdays = this.CreateAndPopulateWeekdays();
            this.SetInitialValues();
            // Created before RegisterValidators, which attaches this one instance to both time
            // fields; the setters also use it to decide whether to parse.
            this.dateTimeValidator = new DateTimeValidator();
            this.RegisterValidators();
        }

        public ObservableCollection<WeekdayViewModel> Weekdays { get; private set; }

        public string Title
        {
            get
            {
                if (this.scheduleToUpdate != null)
                {
                    return Resources.EditSchedule_Title;
                }

                return Resources.AddSchedule_Title;
            }
        }

        public string Name
        {
            get { return this.Get<string>(); }
            set { this.Set(value); }
        }

        public bool IsEntireDayChecked
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsSpecifyTimeChecked
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public string StartTimeString
        {
            get { return this.startTimeString ?? ToDateTimeString(this.startTime); }
            set
            {
                Log.Debug("StartTime set to {0}", value);
                this.startTimeString = value;
                // Only valid text updates startTime. Invalid text is still stored above, so
                // validation reports it while the slider stays at the last valid time.
                if (this.dateTimeValidator.Validate(value))
                {
                    this.startTime = ParseTimeString(value);
                }

                // Notifies every property, because the text, the slider value and the
                // time-difference check all derive from the same fields.
                this.NotifyAllPropertiesChanged();
            }
        }

        public string EndTimeString
        {
            get { return this.endTimeString ?? ToDateTimeString(this.endTime); }
            set
            {
                Log.Debug("EndTime set to {0}", value);
                this.endTimeString = value;
                if (this.dateTimeValidator.Validate(value))
                {
                    TimeSpan newEndTime = ParseTimeString(value);
                    // An end time of midnight means the end of the day. "00:00" parses to zero
                    // ticks and becomes one day, so 08:00 to 00:00 ends at 24 hours (slider 1440)
                    // rather than before the start.
                    if (newEndTime.Ticks == 0)
                    {
                        newEndTime = newEndTime.Add(TimeSpan.FromDays(1));
                    }

                    this.endTime = newEndTime;
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        public double StartTimeSliderValue
        {
            // Slider positions are minutes from midnight, e.g. 08:00 gives 480.
            get { return this.startTime.TotalMinutes; }
            set
            {
                this.startTime = TimeSpan.FromMinutes(value);
                // The text is regenerated from the slider, so the text box follows it and any
                // earlier invalid entry is replaced.
                this.startTimeString = ToDateTimeString(this.startTime);
                this.NotifyAllPropertiesChanged();
            }
        }

        public double EndTimeSliderValue
        {
            get { return this.endTime.TotalMinutes; }
            set
            {
                // Minutes go straight into endTime, e.g. 1020 gives 17:00.
                this.endTime = TimeSpan.FromMinutes(value);
                this.endTimeString = ToDateTimeString(this.endTime);
                this.NotifyAllPropertiesChanged();
            }
        }

        public WeeklySchedule NewSchedule { get; private set; }

        protected override bool OnValidate()
        {
            // At least one weekday must be selected. This is checked before the base validation
            // and stops OK with a warning.
            if (!this.Weekdays.Any(day => day.IsSelected))
            {
                this.viewService.ShowMessageBox(this, Resources.AddSchedule_NoDaySelected, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return base.OnValidate();
        }

        protected override bool OnOk()
        {
            // A duplicate name only asks for confirmation: Cancel returns false, while OK goes on
            // to save anyway.
            if (this.CheckExistingScheduleName())
            {
                if (this.viewService.ShowMessageBox(this, Resources.AddSchedule_NameAlreadyExists.FormatUI(this.Name), this.Title, MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                {
                    return false;
                }
            }

            // The save runs behind a progress dialog with saving and failure texts. The selector
            // passes the task's bool through unchanged, and OnOk returns it.
            return this.progressService.ShowProgressDialogAsync(
                this, 
                this.AddOrUpdateScheduleAsync(),
                this.Title,
                Resources.Schedule_SavingSchedule,
                Resources.Schedule_SaveScheduleFailed,
                result => result).Result;
        }

        private bool CheckExistingScheduleName()
        {
            // When editing, the schedule itself is left out by Id, so keeping its current name is
            // not a duplicate.
            var existingSchedules = this.scheduleToUpdate == null ? 
                this.schedules : 
                this.schedules.Where(schedule => schedule.Id != this.scheduleToUpdate.Id);

            // Culture-aware and case-sensitive, so "Night" and "night" count as different names.
            return existingSchedules.Any(schedule => string.Compare(schedule.Name, this.Name, StringComparison.CurrentCulture) == 0);
        }

        private void SetInitialValues()
        {
            if (this.scheduleToUpdate == null)
            {
                this.SetNewValues();
            }
            else
            {
                this.SetExistingValues();
            }

            // Name and the checkboxes go through Set, but startTime and endTime are written
            // directly, so a full notification is needed for the time text and the sliders.
            this.NotifyAllPropertiesChanged();
        }

        private void SetNewValues()
        {
            // A new schedule defaults to specified hours from 08:00 to 17:00 on all seven days.
            this.IsSpecifyTimeChecked = true;
            this.Name = Resources.AddSchedule_NewSchedule;
            this.startTime = DefaultStartTime;
            this.endTime = DefaultEndTime;
            foreach (var weekday in this.Weekdays)
            {
                weekday.IsSelected = true;
            }
        }

        private void SetExistingValues()
        {
            // A stored span from 00:00 to exactly one day later shows as the entire-day option;
            // any other span keeps its times under the specify-time option.
            if (this.scheduleToUpdate.StartTime.Ticks == 0 && this.scheduleToUpdate.EndTime.Days == 1)
            {
                this.IsEntireDayChecked = true;
            }
            else
            {
                this.IsSpecifyTimeChecked = true;
            }

            this.Name = this.scheduleToUpdate.Name;
            this.startTime = this.scheduleToUpdate.StartTime;
            this.endTime = this.scheduleToUpdate.EndTime;
            foreach (var weekday in this.Weekdays)
            {
                weekday.IsSelected = this.scheduleToUpdate.Days.Contains(weekday.Day);
            }
        }

        private ObservableCollection<WeekdayViewModel> CreateAndPopulateWeekdays()
        {
            var viewModels = new ObservableCollection<WeekdayViewModel>();

            // Days start at the culture's first weekday and wrap. With Monday (1) first, i gives
            // 1..6, then (1+6)%7 = 0 puts Sunday last. Every day starts unselected.
            var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            for (var i = 0; i < 7; ++i)
            {
                var day = (DayOfWeek)(((int)firstDayOfWeek + i) % 7);
                viewModels.Add(new WeekdayViewModel(day, this.dayOfWeekNameBuilder.MakeWeekdayAbbreviation(day), false));
            }

            return viewModels;
        }

        private void RegisterValidators()
        {
            // The difference validator reads GetTimeDifference on each check and is attached to
            // both time fields, so editing either one revalidates the range.
            var timeDifferenceValidator = new TimeDifferenceValidator(this.GetTimeDifference);
            this.RegisterValidators(() => this.Name, new ScheduleNameValidator());
            this.RegisterValidators(() => this.StartTimeString, this.dateTimeValidator);
            this.RegisterValidators(() => this.EndTimeString, this.dateTimeValidator);
            this.RegisterValidators(() => this.StartTimeString, timeDifferenceValidator);
            this.RegisterValidators(() => this.EndTimeString, timeDifferenceValidator);
        }

        private TimeSpan GetTimeDifference()
        {
            // If either text fails the format check, a positive one-tick span is returned instead
            // of a difference computed from the last valid TimeSpan values.
            if (!this.dateTimeValidator.Validate(this.EndTimeString) || !this.dateTimeValidator.Validate(this.StartTimeString))
            {
                return TimeSpan.FromTicks(1);
            }

            // E.g. 08:00 to 17:00 gives 9 hours, while 17:00 to 08:00 gives -9 hours.
            return this.endTime.Subtract(this.startTime);
        }

        private async Task<bool> AddOrUpdateScheduleAsync()
        {
            // Entire day overrides whatever times were entered and saves 00:00 to one full day.
            if (this.IsEntireDayChecked)
            {
                this.startTime = StartOfDay;
                this.endTime = EndOfDay;
            }

            try
            {
                // An edit is saved as a removal of the old schedule followed by an add that reuses
                // its Id.
                if (this.scheduleToUpdate != null)
                {
                    await this.RemoveScheduleAsync();
                }

                await this.AddScheduleAsync();
            }
            catch (Axis.Vapix.VapixException exception)
            {
                // Device errors of this type are logged and reported as false; other exceptions
                // propagate.
                Log.Warn("Failed to add or update schedule, {0}", exception);
                return false;
            }

            return true;
        }

        private static TimeSpan ParseTimeString(string dateTimeStr)
        {
            // Called only after the validator accepted the text. NoCurrentDateDefault keeps the
            // date part at its minimum, and only TimeOfDay is used.
            return DateTime.Parse(dateTimeStr, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault).TimeOfDay;
        }

        private async Task RemoveScheduleAsync()
        {
            Log.Info("Removing schedule {0} on device {1}", this.scheduleToUpdate.Id, this.device);
            await this.scheduleService.RemoveRecordScheduleAsync(this.device, this.scheduleToUpdate.Id);
        }

        private async Task AddScheduleAsync()
        {
            // Null for a new schedule; on edit the old Id is sent along with the new values.
            var id = this.scheduleToUpdate?.Id;
            Log.Info("Adding schedule with id {0} start time {1} and end time {2} on device {3}", id, this.StartTimeString, this.EndTimeString, this.device);
            var daysOfWeek = this.Weekdays.Where(day => day.IsSelected).Select(day => day.Day).ToList();

            var schedule = new WeeklySchedule(this.Name, this.startTime, this.endTime, new ReadOnlyCollection<DayOfWeek>(daysOfWeek), id);

            var newIdFromDevice = await this.scheduleService.AddRecordScheduleAsync(this.device, schedule);
            // If the device returns no id, the id that was sent is kept. The caller reads
            // NewSchedule after the dialog closes with OK.
            this.NewSchedule = new WeeklySchedule(schedule.Name, schedule.StartTime, schedule.EndTime, schedule.Days, newIdFromDevice ?? schedule.Id);
        }

        private static string ToDateTimeString(TimeSpan timeSpan)
        {
            // Adding the span to DateTime.MinValue lets the culture's short time pattern format
            // it. A full day lands on the next midnight and prints as midnight, which the
            // EndTimeString setter maps back to one day.
            var dateTime = DateTime.MinValue;
            dateTime = dateTime.Add(timeSpan);

            return dateTime.ToString(DateTimeFormatInfo.CurrentInfo?.ShortTimePattern, CultureInfo.CurrentCulture);
        }
    }
}
