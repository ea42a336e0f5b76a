// Stand-in for the maker's Axis.Vapix recorder API: the recorder clock as getdatetime.cgi reports it.
namespace Axis.Vapix.Nvr.DateAndTime
{
    using System;

    public class NvrDateAndTime
    {
        public NvrDateAndTime(DateTime dateTime, string timeZone, bool isDaylightSavingEnabled)
        {
            DateTime = dateTime;
            TimeZone = timeZone;
            IsDaylightSavingEnabled = isDaylightSavingEnabled;
        }

        /// <summary>The recorder's local time.</summary>
        public DateTime DateTime { get; }

        /// <summary>The recorder's POSIX time zone.</summary>
        public string TimeZone { get; }

        public bool IsDaylightSavingEnabled { get; }
    }
}
