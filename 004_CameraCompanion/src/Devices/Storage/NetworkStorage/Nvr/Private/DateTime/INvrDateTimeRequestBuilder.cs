/*
 * Builds NVR request URIs for setting date, time, time zone and daylight saving, and for reading
 * date and time.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DateTime
{
    internal interface INvrDateTimeRequestBuilder
    {
        /// <summary>
        /// System.DateTime has to be written out, because inside this namespace the bare name
        /// DateTime resolves to the namespace itself.
        /// </summary>
        Task<Uri> CreateSetDateTimeRequestAsync(Device device, System.DateTime dateTime);

        Task<Uri> CreateSetTimeZoneAndDaylightSavingRequestAsync(Device device, string timeZone, bool isDaylightSavingEnabled);

        Task<Uri> CreateGetDateTimeRequestAsync(Device device);
    }
}
