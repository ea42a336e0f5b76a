/*
 * Carries out date, time and time zone requests against an NVR device, all in the same three
 * steps. A request builder turns the device and arguments into a URI, and the web client sends it
 * with the device's credentials and the cancellation token. A static response parser then either
 * checks the returned text or turns it into an NvrDateAndTimeInfo. The class keeps no state beyond
 * the two collaborators handed in at construction.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DateTime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations;

    /// <summary>
    /// Operations for reading and writing date and time settings using
    /// network NVR.
    /// </summary>
    internal class NvrDateTimeClient : INvrDateTimeClient
    {
        private readonly INvrWebClient nvrWebClient;

        private readonly INvrDateTimeRequestBuilder nvrDateTimeRequestBuilder;

        public NvrDateTimeClient(INvrWebClient nvrWebClient, INvrDateTimeRequestBuilder nvrDateTimeRequestBuilder)
        {
            this.nvrWebClient = nvrWebClient;
            this.nvrDateTimeRequestBuilder = nvrDateTimeRequestBuilder;
        }

        /// <inheritdoc />
        public async Task SetDateTimeAsync(Device device, DateTime dateTime, CancellationToken ct)
        {
            // The null check comes first because the later steps read device.Credentials.
            Parameter.RequiresNotNull(device, nameof(device));
            
            Log.Info($"NVR: Set date and time {dateTime} for {device}");
            var uri = await this.nvrDateTimeRequestBuilder.CreateSetDateTimeRequestAsync(device, dateTime).ConfigureAwait(false);
            
            // Set operations also go through GetNvrStringAsync, so the new values must already be
            // carried in the URI built above.
            var response = await this.nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct).ConfigureAwait(false);
            // The response text is handed to the parser to check, and nothing is returned to the
            // caller.
            NvrDateTimeResponseParser.VerifySystemResponseSuccessful(response);
        }

        /// <inheritdoc />
        public async Task<NvrDateAndTimeInfo> GetDateTimeAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            Log.Info($"NVR: Get date and time for {device}");
            var uri = await this.nvrDateTimeRequestBuilder.CreateGetDateTimeRequestAsync(device).ConfigureAwait(false);
            
            var response = await this.nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct).ConfigureAwait(false);

            // Turning the response text into the date and time result is left entirely to the
            // parser.
            return NvrDateTimeResponseParser.ParseGetTimeAndDate(response);
        }
        
        /// <summary>
        /// Time zone and daylight saving are set together in one request, and the time zone string
        /// reaches the request builder unchanged.
        /// </summary>
        public async Task SetTimeZoneAndDaylightSavingAsync(Device device, string timeZone, bool isDaylightSavingEnabled, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            
            Log.Info($"NVR: Setting time zone {timeZone} for {device}");
            var uri = await this.nvrDateTimeRequestBuilder.CreateSetTimeZoneAndDaylightSavingRequestAsync(device, timeZone, isDaylightSavingEnabled).ConfigureAwait(false);
            
            var response = await this.nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct).ConfigureAwait(false);           
            NvrDateTimeResponseParser.VerifySystemResponseSuccessful(response);
        }
    }
}
