using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.DateAndTime;
using Axis.Vapix.Nvr.DateAndTime;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.Api;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.TimeSettings.Private.Installation
{
    /// <summary>
    /// The members of <see cref="NvrTimeZoneAndDayLightService"/> that its callers use.
    /// </summary>
    public interface INvrTimeZoneAndDayLightService
    {
        Task<bool> SetTimeZoneAndDayLightSavingAsync( Device device, string timeZone, bool isDaylightSavingsEnabled, CancellationToken ct);

        Task<ClientResponse<string>> GetTimeZoneAsync(Device device, CancellationToken ct);
    }
}
