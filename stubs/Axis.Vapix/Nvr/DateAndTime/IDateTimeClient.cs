// Stand-in for the maker's Axis.Vapix recorder API: getdatetime.cgi / setdatetime.cgi.
namespace Axis.Vapix.Nvr.DateAndTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDateTimeClient
    {
        Task<NvrDateAndTime> GetDateTimeAsync(VapixDevice device, CancellationToken ct);

        Task SetDateTimeAsync(VapixDevice device, DateTime dateTime, CancellationToken ct);

        Task SetTimeZoneAndDaylightSavingAsync(VapixDevice device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct);
    }
}
