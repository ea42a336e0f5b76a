/*
 * Holds the start, end and weekly recurrence of one schedule event. Recurrence must not be null,
 * while start and end are stored as given without checks.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class Vevent
    {
        public Vevent(DateTime startTime, DateTime endTime, VeventWeeklyRecurrence recurrence)
        {
            Parameter.RequiresNotNull(recurrence, nameof(recurrence));

            StartTime = startTime;
            EndTime = endTime;
            Recurrence = recurrence;
        }

        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public VeventWeeklyRecurrence Recurrence { get; private set; }
    }
}
