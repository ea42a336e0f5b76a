/*
 * Supplies the current clock, the local time zone and self-cancelling token sources through an
 * interface, so time can be substituted in tests.
 */
using System;
using System.Threading;

namespace Common.SystemServices
{
    /// <summary>
    /// A source for time that better supports testing.
    /// </summary>
    public class TimeSource : ITimeSource
    {
        /// <inheritdoc/>
        public TimeZoneInfo LocalTimeZoneInfo => TimeZoneInfo.Local;

        /// <inheritdoc/>
        public DateTime GetLocalTime() => DateTime.Now;

        /// <inheritdoc/>
        public DateTime GetUtcTime() => DateTime.UtcNow;

        /// <inheritdoc/>
        public CancellationTokenSource CreateCtsCanceledAfter(TimeSpan dueTime)
        {
            CancellationTokenSource cts = null;

            try
            {
                cts = new CancellationTokenSource();
                cts.CancelAfter(dueTime);

                CancellationTokenSource resultCts = cts;
                // Clearing the local hands ownership to the caller. The finally block then
                // disposes the source only when construction or CancelAfter threw, for example on
                // a negative dueTime other than -1 ms.
                cts = null;
                return resultCts;
            }
            finally
            {
                cts?.Dispose();
            }
        }
    }
}
