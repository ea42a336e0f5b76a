/*
 * Represents a half-open time span from Start up to but not including End, with value equality on
 * both bounds and an invariant-culture text form.
 */
namespace CameraCompanion.Recordings.Timeline
{
    using System;
    using System.Globalization;

    using Axis.Core.Contracts;

    public class DateTimeInterval
    {
        /// <summary>
        /// Spans the whole DateTime range, from MinValue to MaxValue.
        /// </summary>
        public DateTimeInterval()
            : this(DateTime.MinValue, DateTime.MaxValue)
        {
        }

        public DateTimeInterval(DateTime start, DateTime end)
        {
            // Rejects empty and reversed spans, and the bounds are set only here, so Duration is
            // always positive.
            Parameter.Requires(start < end, "The start time must occur before the end time.");

            this.Start = start;
            this.End = end;
        }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public TimeSpan Duration
        {
            get
            {
                return this.End - this.Start;
            }
        }

        public static bool operator ==(DateTimeInterval interval1, DateTimeInterval interval2)
        {
            // Two nulls count as equal; one null and one instance do not.
            if (ReferenceEquals(interval1, interval2))
            {
                return true;
            }

            if (object.Equals(interval1, null) || object.Equals(interval2, null))
            {
                return false;
            }

            return interval1.End == interval2.End && interval1.Start == interval2.Start;
        }

        public static bool operator !=(DateTimeInterval interval1, DateTimeInterval interval2)
        {
            return !(interval1 == interval2);
        }

        public bool Contains(DateTime dateTime)
        {
            // An interval from 10:00 to 11:00 contains 10:00 but not 11:00.
            return this.Start <= dateTime && dateTime < this.End;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a DateTimeInterval becomes null in the cast and so compares
            // unequal.
            return this == obj as DateTimeInterval;
        }

        public override int GetHashCode()
        {
            return this.Start.GetHashCode() ^ this.End.GetHashCode();
        }

        public override string ToString()
        {
            // Prints each bound's DateTimeKind beside it, since the formatted time alone does not
            // show it.
            return string.Format(CultureInfo.InvariantCulture, "Start: {0:yyyy-MM-dd HH:mm:ss} ({1}), End: {2:yyyy-MM-dd HH:mm:ss} ({3})", this.Start, this.Start.Kind, this.End, this.End.Kind);
        }
    }
}
