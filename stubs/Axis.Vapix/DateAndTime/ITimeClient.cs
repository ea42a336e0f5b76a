// Stand-in for the maker's Axis.Vapix device API: the time-service API client.
namespace Axis.Vapix.DateAndTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ITimeClient
    {
        Task<DateTimeInfo> GetDateTimeInfoAsync(VapixDevice device, CancellationToken ct);

        Task SetDateTimeAsync(VapixDevice device, DateTime utcDateTime, CancellationToken ct);

        Task SetPosixTimeZoneAsync(VapixDevice device, string posixTimeZone, bool isDaylightSavingsEnabled, CancellationToken ct);
    }
}
