// Stand-in for the maker's Axis.Vapix device API: the date.cgi client (read and set a device clock).
namespace Axis.Vapix.DateAndTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDateClient
    {
        Task<DateTime> GetDateAndTimeAsync(VapixDevice device, CancellationToken ct);

        Task SetDateAndTimeAsync(VapixDevice device, DateTime dateTime, CancellationToken ct);

        Task SetLocalDateAndTimeAsync(VapixDevice device, DateTime dateTime, CancellationToken ct);
    }
}
