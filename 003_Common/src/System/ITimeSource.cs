namespace System
{
    using System.Threading;

    /// <summary>
    /// Defines a source of time that's shared across all components in a program.
    /// Using the <see cref="TimeSource"/> implementation to retrieve local time and utc time over eg. <see cref="DateTime.Now"/> and <see cref="DateTime.UtcNow"/> makes building test cases much easier since it allows the caller to set a custom time.
    /// </summary>
    public interface ITimeSource
    {
        /// <summary>
        /// Gets the <see cref="TimeZoneInfo"/> for this local computer.
        /// </summary>
        TimeZoneInfo LocalTimeZoneInfo { get; }

        /// <summary>
        /// Gets current local time in the same format as what <see cref="DateTime.Now"/> would return.
        /// </summary>
        /// <returns>Returns current local time.</returns>
        DateTime GetLocalTime();

        /// <summary>
        /// Gets current utc time in the same format as what <see cref="DateTime.UtcNow"/> would return.
        /// </summary>
        /// <returns>Returns current utc time.</returns>
        DateTime GetUtcTime();

        /// <summary>
        /// Schedules a cancellation token to cancel after a specified <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="dueTime">Cancellation will happen after this timespan.</param>
        /// <returns>Returns a <see cref="CancellationTokenSource"/>.</returns>
        CancellationTokenSource CreateCtsCanceledAfter(TimeSpan dueTime);
    }
}
