/*
 * Sets and reads date, time and time zone settings for a Device through an injected date-time
 * client. Each public method turns the Device into the client's device form with the injected
 * converter, then hands the client's task to NvrClientCallsWrapper.AwaitNvrRequestAsync and awaits
 * that. GetTimeZoneAsync reuses GetDateTimeAsync and keeps only the TimeZone of its result, so
 * reading the zone costs one full date-time request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.DateAndTime;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private {
    internal class NvrDateTimeService : INvrDateTimeService {

        private readonly IDateTimeClient dateTimeClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrDateTimeService( IDateTimeClient dateTimeClient,
                                   IToVapixDeviceConverter toVapixDeviceConverter ) {
            this.dateTimeClient = dateTimeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }
        
        /// <summary>
        /// dateTime is forwarded to the client exactly as given; no change of its Kind or offset
        /// happens in this method.
        /// </summary>
        public async Task SetDateTimeAsync(Device device, DateTime dateTime, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                dateTimeClient.SetDateTimeAsync( vapixDevice, dateTime, ct ) );
        }

        public async Task<string> GetTimeZoneAsync(Device device, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            var nvrDateAndTime = await GetDateTimeAsync( device, ct );
            return nvrDateAndTime.TimeZone;
        }

        public async Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct) {
            // The time zone is checked before the device, so a null, empty or whitespace zone
            // fails before any conversion or request is made.
            Parameter.RequiresNotNullOrWhiteSpace(timeZone);
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                dateTimeClient.SetTimeZoneAndDaylightSavingAsync( vapixDevice, timeZone, isDaylightSavingEnabled, ct ) );
        }

        public async Task<NvrDateAndTime> GetDateTimeAsync(Device device, CancellationToken ct) {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                dateTimeClient.GetDateTimeAsync( vapixDevice, ct ) );
        }
    }
}
