/*
 * Reads and writes a recorder's POSIX time zone, choosing between two device clients on every
 * call. When the "time-service" API is reported available, the time client is used; otherwise the
 * date/time client is used, matching the time.cgi and setdatetime.cgi/getdatetime.cgi log lines.
 * Each method wraps its work in a log context and rethrows cancellation. Other non-fatal
 * exceptions become a value instead: false from the setter and FailedResponse from the getter.
 * NvrTimeInstallation can therefore treat failures as results.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.DateAndTime;
using Axis.Vapix.Nvr.DateAndTime;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.Api;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Installation
{
    internal class NvrTimeZoneAndDayLightService : INvrTimeZoneAndDayLightService
    {
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IApiService apiService;
        private readonly ITimeClient timeClient;
        private readonly IDateTimeClient dateTimeClient;

        public NvrTimeZoneAndDayLightService(IToVapixDeviceConverter toVapixDeviceConverter, IApiService apiService, ITimeClient timeClient,
            IDateTimeClient dateTimeClient)
        {
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.apiService = apiService;
            this.timeClient = timeClient;
            this.dateTimeClient = dateTimeClient;
        }

        public async Task<bool> SetTimeZoneAndDayLightSavingAsync(
            Device device,
            string timeZone,
            bool isDaylightSavingsEnabled,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(timeZone);

            using (Log.CreateDisposableContext())
            {
                Log.Debug($"Setting time zone on {device}");

                try
                {
                    // Availability is checked on each call and is not remembered by this class.
                    bool hasTimeApi = await apiService.IsApiAvailableAsync(device, "time-service", ct);

                    VapixDevice d = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                    if (hasTimeApi)
                    {
                        Log.Debug("Setting time zone using time.cgi.");
                        await timeClient.SetPosixTimeZoneAsync(d, timeZone, isDaylightSavingsEnabled, ct);
                    }
                    else
                    {
                        Log.Debug("Setting time zone using setdatetime.cgi.");
                        await dateTimeClient.SetTimeZoneAndDaylightSavingAsync(d, timeZone, isDaylightSavingsEnabled, ct);
                    }

                    // True only after the chosen client returned without throwing.
                    return true;
                }
                catch (OperationCanceledException)
                {
                    // This catch sits before the non-fatal filter, so cancellation propagates
                    // instead of being reported as false.
                    throw;
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Warn($"Error when setting time zone on device {device}. Exception {e}");
                    return false;
                }
            }
        }

        public async Task<ClientResponse<string>> GetTimeZoneAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            using (Log.CreateDisposableContext())
            {
                Log.Debug($"Retrieving time zone from {device}");
                try
                {
                    bool hasTimeApi = await apiService.IsApiAvailableAsync(device, "time-service", ct);

                    VapixDevice d = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                    if (hasTimeApi)
                    {
                        Log.Debug("Retrieving time zone using time.cgi.");
                        // Only the PosixTimeZone field is kept; the caller checks it with
                        // HasCorrectId.
                        return new ClientResponse<string>((await timeClient.GetDateTimeInfoAsync(d, ct)).PosixTimeZone);
                    }
                    else
                    {
                        Log.Debug("Retrieving time zone using getdatetime.cgi.");
                        // The older API's TimeZone field is returned in the same shape, so callers
                        // need not know which API answered.
                        return new ClientResponse<string>((await dateTimeClient.GetDateTimeAsync(d, ct)).TimeZone);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Warn($"Error when retrieving time zone from device {device}. Exception {e}");
                    // A failed response makes NvrTimeInstallation write the time zone rather than
                    // keep it.
                    return ClientResponse<string>.FailedResponse;
                }
            }
        }
    }
}
