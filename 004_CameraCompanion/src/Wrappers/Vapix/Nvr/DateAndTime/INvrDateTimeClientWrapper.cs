/*
 * NVR date and time contract: set the clock from a DateTime, read the time zone as a string, and
 * set the time zone together with the daylight saving flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.DateAndTime;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.Nvr.DateAndTime
{
    public interface INvrDateTimeClientWrapper
    {
        Task SetDateTimeAsync(Device device, DateTime dateTime, CancellationToken ct);
        Task<string> GetTimeZoneAsync(Device device, CancellationToken ct);
        Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct);
        /// <summary>
        /// Unlike the setter, the read returns the library's NvrDateAndTime type instead of a
        /// DateTime.
        /// </summary>
        Task<NvrDateAndTime> GetDateTimeAsync(Device device, CancellationToken ct);
    }
}
