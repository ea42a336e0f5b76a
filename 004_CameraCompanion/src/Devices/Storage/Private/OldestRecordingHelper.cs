/*
 * Turns the time of the oldest recording into a display string of elapsed age. It picks the
 * largest unit (days, hours, minutes) whose rounded count is at least 2, and uses seconds when the
 * rounded count is above 1. The current time comes from the injected time source. A missing time,
 * a time in the future, or an age that rounds to 1 second or less gives the not-applicable
 * resource.
 */
using System;
using System.Globalization;
using Axis.Core.Logging;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class OldestRecordingHelper : IOldestRecordingHelper
    {
        private readonly ITimeSource timeSource;

        public OldestRecordingHelper(ITimeSource timeSource)
        {
            this.timeSource = timeSource;
        }

        /// <summary>
        /// Math.Round uses round-half-to-even by default. So 36 hours (1.5 days) gives 2 days,
        /// while 30 hours (1.25 days) gives 30 hours. 90 seconds gives 2 minutes, 1.6 seconds gives
        /// 2 seconds, and 1.4 seconds gives not applicable.
        /// </summary>
        public string GetOldestRecordingString(DateTime? oldestRecording)
        {
            if (!oldestRecording.HasValue)
            {
                return Resources.OldestRecordingHelper_NotApplicable;
            }

            // DateTime subtraction ignores Kind, so the difference is right only when
            // oldestRecording holds UTC.
            TimeSpan diff = timeSource.GetUtcTime() - oldestRecording.Value;

            if (diff < TimeSpan.Zero)
            {
                Log.Warn("Oldest recording is newer then now, now: {0}, oldest: {1}", DateTime.UtcNow, oldestRecording.Value);
                return Resources.OldestRecordingHelper_NotApplicable;
            }

            double days = Math.Round(diff.TotalDays);
            if (days >= 2)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Days, days);
            }

            double hours = Math.Round(diff.TotalHours);
            if (hours >= 2)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Hours, hours);
            }

            double minutes = Math.Round(diff.TotalMinutes);
            if (minutes >= 2)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Minutes, minutes);
            }

            double seconds = Math.Round(diff.TotalSeconds);
            if (seconds > 1)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.OldestRecordingHelper_Seconds, seconds);
            }

            return Resources.OldestRecordingHelper_NotApplicable;
        }
    }
}
