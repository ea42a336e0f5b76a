using System;
using System.Collections.ObjectModel;
using System.Linq;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.Schedules.Private
{
    /// <summary>
    /// The set of weekdays on which an event repeats.
    /// </summary>
    internal class VeventWeeklyRecurrence : IEquatable<VeventWeeklyRecurrence>
    {
        public VeventWeeklyRecurrence(ReadOnlyCollection<DayOfWeek> days)
        {
            Parameter.RequiresNotNull(days, nameof(days));
            // The wrapper gives a read-only view over the same list passed in.
            Days = new ReadOnlyCollection<DayOfWeek>(days);
        }

        public ReadOnlyCollection<DayOfWeek> Days { get; private set; }

        /// <summary>
        /// This checks that both sets hold the same distinct days. It ignores order and duplicate
        /// days, and a null other throws.
        /// </summary>
        public bool Equals(VeventWeeklyRecurrence other)
        {
            return !Days.Except(other.Days).Any() && !other.Days.Except(Days).Any();
        }
    }
}
