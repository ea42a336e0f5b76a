/*
 * Reads and writes a device's clock through one of three clients. Non-administrators use only the
 * time client. For administrators, the "time-service" API is probed first and the time client is
 * used if it is present. Otherwise the method falls back by product type: the
 * getdatetime/setdatetime client for PritaRo, and the date.cgi client for the other types.
 * Cancellation is rethrown. Other non-fatal exceptions are logged and become a failed response or
 * false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.DateAndTime;
using Axis.Vapix.Nvr.DateAndTime;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Sites.Access.User;
using Common.Extensions;
using ExceptionExtensions = Axis.Core.Logging.ExceptionExtensions;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal sealed class DateTimeService : IDateTimeService
    {
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IDateClient dateClient;
        private readonly IDateTimeClient dateTimeClient;
        private readonly ITimeClient timeClient;
        private readonly IApiService apiService;
        private readonly ICurrentUserService currentUserService;

        public DateTimeService(IToVapixDeviceConverter toVapixDeviceConverter,
            IDateClient dateClient,
            IDateTimeClient dateTimeClient,
            ITimeClient timeClient,
            IApiService apiService,
            ICurrentUserService currentUserService)
        {
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.dateClient = dateClient;
            this.dateTimeClient = dateTimeClient;
            this.timeClient = timeClient;
            this.apiService = apiService;
            this.currentUserService = currentUserService;
        }

        /// <summary>
        /// Returns a ClientResponse that carries the device's time on success, or FailedResponse
        /// when no route applies or a client call fails.
        /// </summary>
        public async Task<Common.Service.ClientResponse<DateTime>> GetDateTimeAsync(Device device, ProductType productType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            using (Log.CreateDisposableContext())
            {
                Log.Debug($"Getting date and time from {device}, {productType}. AccessLevel: {currentUserService.CurrentUserAccessLevel}");
                // Non-administrators skip the API probe and the product-type fallback entirely.
                // Only the time client is tried for them.
                if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
                {
                    return await GetTimeForNonAdminUserAsync(device, ct);
                }

                try
                {
                    var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

                    // The probe comes before the product-type switch. So any device exposing
                    // time-service is read through the time client whatever productType is,
                    // Unknown included.
                    var hasTimeApi = await apiService.IsApiAvailableAsync(device, "time-service", ct);
                    if (hasTimeApi)
                    {
                        var dateAndTimeInfo = await timeClient.GetDateTimeInfoAsync(vapixDevice, ct);
                        // The value taken is LocalDateTime from the info object, so this path
                        // returns the device's local clock.
                        return new Common.Service.ClientResponse<DateTime>(dateAndTimeInfo.LocalDateTime);
                    }

                    switch (productType)
                    {
                        case ProductType.PritaRo:
                            Log.Debug("Getting date and time using getdatetime.cgi.");
                            var dateTimeResponse = await dateTimeClient.GetDateTimeAsync(vapixDevice, ct);
                            return new Common.Service.ClientResponse<DateTime>(dateTimeResponse.DateTime);
                        case ProductType.Camera:
                        case ProductType.DoorStation:
                            Log.Debug("Getting date and time using date.cgi.");
                            var dateAndTime = await dateClient.GetDateAndTimeAsync(vapixDevice, ct);
                            return new Common.Service.ClientResponse<DateTime>(dateAndTime);
                        // Unknown and any other unlisted types end here. They return
                        // FailedResponse rather than throwing, after the converter and the probe
                        // have already run.
                        default:
                            Log.Warn($"Error when getting date and time from device {device}. Unsupported product type {productType}");
                            return Common.Service.ClientResponse<DateTime>.FailedResponse;
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception exception) when (ExceptionExtensions.IsNotFatal(exception))
                {
                    Log.Warn($"Error when getting date and time from device {device}. Exception {exception}");
                    return Common.Service.ClientResponse<DateTime>.FailedResponse;
                }
            }
        }

        /// <summary>
        /// Returns true once the chosen client call completes, and false when it throws a non-fatal
        /// exception. setLocalDateTime matters only on the date.cgi path.
        /// </summary>
        public async Task<bool> SetDateTimeAsync(Device device, ProductType productType, DateTime dateTime, CancellationToken ct, bool setLocalDateTime = false)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            // Unlike the getter, an Unknown product type is rejected before any device call.
            Parameter.Requires(productType != ProductType.Unknown);
            using (Log.CreateDisposableContext())
            {
                Log.Debug($"Setting date and time on {device}, {productType}", $"{nameof(productType)} must not be '{ProductType.Unknown}'");

                try
                {
                    var hasTimeApi = await apiService.IsApiAvailableAsync(device, "time-service", ct);
                    var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

                    if (hasTimeApi)
                    {
                        // The time-service path is given UTC. ToUniversalTime treats a value of
                        // Unspecified kind as local, so at a +02:00 offset 14:00 becomes 12:00
                        // UTC. A value already of Utc kind is unchanged.
                        var utc = dateTime.ToUniversalTime();
                        Log.Debug($"Setting date and time '{dateTime}' using on {device}, {productType}");
                        await timeClient.SetDateTimeAsync(vapixDevice, utc, ct);
                        return true;
                    }
                    if (productType == ProductType.PritaRo)
                    {
                        Log.Debug("Setting date and time using setdatetime.cgi.");
                        // The setdatetime.cgi path receives dateTime as passed, with no UTC
                        // conversion.
                        await dateTimeClient.SetDateTimeAsync(vapixDevice, dateTime, ct);
                        return true;
                    }

                    {
                        // Every product other than PritaRo reaches this branch when time-service
                        // is absent, including types the getter would reject as unsupported.
                        Log.Debug("Setting date and time using date.cgi.");
                        // The flag picks SetLocalDateAndTimeAsync over SetDateAndTimeAsync. Both
                        // receive dateTime unconverted.
                        if (setLocalDateTime)
                        {
                            await dateClient.SetLocalDateAndTimeAsync(vapixDevice, dateTime, ct);
                        }
                        else
                        {
                            await dateClient.SetDateAndTimeAsync(vapixDevice, dateTime, ct);
                        }
                        return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception exception) when (ExceptionExtensions.IsNotFatal(exception))
                {
                    Log.Warn($"Error when setting date and time on device {device}. Exception {exception}");
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the clock through the time client only. It has no fallback to the cgi clients,
        /// since those are reached only on the administrator path.
        /// </summary>
        private async Task<Common.Service.ClientResponse<DateTime>> GetTimeForNonAdminUserAsync(Device device, CancellationToken ct)
        {
            try
            {
                var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                var dateAndTimeInfo = await timeClient.GetDateTimeInfoAsync(vapixDevice, ct);
                return new Common.Service.ClientResponse<DateTime>(dateAndTimeInfo.LocalDateTime);
            }
            catch (Axis.Vapix.VapixException exception) when(exception.IsWebExceptionWithHttpStatusNotFound())
            {
                // A VapixException with HTTP 404 is treated as the user lacking rights and logged
                // at Info, not Warn. The result is still FailedResponse.
                Log.Info($"Current user is not authorized to retrieve date and time from device {device}");
                return Common.Service.ClientResponse<DateTime>.FailedResponse;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception) when (ExceptionExtensions.IsNotFatal(exception))
            {
                Log.Warn($"Error when getting date and time from device {device}. Exception {exception}");
                return Common.Service.ClientResponse<DateTime>.FailedResponse;
            }
        }
    }
}
