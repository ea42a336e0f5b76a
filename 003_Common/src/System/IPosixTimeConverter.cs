namespace Common.SystemServices
{
    using global::System;

    /// <summary>
    /// Interface for converting unix time.
    /// </summary>
    public interface IPosixTimeConverter
    {
        /// <summary>
        /// Creates a Posix string.
        /// </summary>
        /// <param name="timeZoneInfo">The time zone info used for the posix string. </param>
        /// <param name="time">The time used for the posix string.</param>
        /// <returns>A posix string.</returns>
        string CreatePosixString(TimeZoneInfo timeZoneInfo, DateTime time);

        /// <summary>
        /// Checks if the posix string has a correct ID.
        /// </summary>
        /// <param name="posixValue">The posix string used.</param>
        /// <returns>True if the id was correct, false otherwise.</returns>
        bool HasCorrectId(string posixValue);
    }
}
