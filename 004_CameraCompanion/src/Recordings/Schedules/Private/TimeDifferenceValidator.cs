/*
 * Validation rule that fails when the supplied time span is zero or negative, and then reports
 * that the start time must come before the end time.
 */
using Axis.Core.Contracts;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using System;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class TimeDifferenceValidator : IValidationRule
    {
        public TimeDifferenceValidator(
            Func<TimeSpan> timeDifference)
        {
            // The span is passed as a delegate and evaluated on every Validate call, so the
            // current start and end times are checked. The validated value argument is ignored.
            timeDifference
                .RequiresNotNull(nameof(timeDifference));

            this.timeDifference = timeDifference;
        }

        public string ErrorMessage { get; private set; }

        public bool Validate(
            object value)
        {
            // Zero also fails. For example, 10:00 to 10:00 gives 0 ticks, and 10:00 to 09:30 gives
            // minus 30 minutes.
            if (timeDifference().Ticks <= 0)
            {
                // ErrorMessage is only ever set here and is not cleared when a later validation
                // succeeds.
                this.ErrorMessage = Resources.AddSchedule_StartTimeMustOccurBeforeEndTime;
                return false;
            }

            return true;
        }

        private readonly Func<TimeSpan> timeDifference;
    }
}
