/*
 * Rejects a schedule name that is null, empty, whitespace-only or not a string, with a fixed
 * localized empty-name message.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using Axis.UI.Mvvm.Validation;
    using CameraCompanion.Properties;

    internal class ScheduleNameValidator : IValidationRule
    {
        public string ErrorMessage
        {
            get { return Resources.AddSchedule_EmptyName; }
        }

        public bool Validate(object value)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
