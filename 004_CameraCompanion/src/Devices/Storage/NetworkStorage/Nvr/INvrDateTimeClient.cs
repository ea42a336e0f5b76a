/*
 * Contract for an NVR's clock: setting date and time, reading them back as NvrDateAndTimeInfo, and
 * setting the time zone with a daylight saving flag, each cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrDateTimeClient
    {
        Task SetDateTimeAsync(Device device, System.DateTime dateTime, CancellationToken ct);

        Task<NvrDateAndTimeInfo> GetDateTimeAsync(Device device, CancellationToken ct);

        Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct);
    }
}
