/*
 * Reads and writes an NVR device's clock asynchronously. It sets the date and time, fetches the
 * current date and time info, and sets the time zone with the daylight saving flag.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DateTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface INvrDateTimeClient
    {
        Task SetDateTimeAsync(Device device, DateTime dateTime, CancellationToken ct);

        Task<NvrDateAndTimeInfo> GetDateTimeAsync(Device device, CancellationToken ct);
        /// <summary>
        /// Time zone and daylight saving are set together in one call.
        /// </summary>
        Task SetTimeZoneAndDaylightSavingAsync(
            Device device,
            string timeZone,
            bool isDaylightSavingEnabled,
            CancellationToken ct);
    }
}
