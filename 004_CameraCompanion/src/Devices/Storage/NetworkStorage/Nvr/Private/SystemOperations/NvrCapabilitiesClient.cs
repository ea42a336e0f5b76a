/*
 * Fetches an NVR's capabilities, namely its maximum device count and its recording capacity, from
 * the getcapabilities CGI. Either public overload builds the request URI through
 * INvrRequestBuilder. One builds it from a Device and uses that Device's stored credentials; the
 * other builds it from a ConnectionInfo with explicitly supplied credentials. Both pass the URI to
 * a shared runner, which downloads the body and parses the XML. Web failures are logged and
 * rethrown as NvrException, and a reply without the success element is also rejected as
 * NvrException after its error is logged.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using CameraCompanion.Devices.DeviceConnection;

    using Common.Net;

    internal class NvrCapabilitiesClient : INvrCapabilitiesClient
    {
        private const string GetCapabilitiesUrl = "/axis-cgi/nvr/system/getcapabilities.cgi";
        /// <summary>
        /// The presence of this element marks a successful reply, and the two element names below
        /// are the values read from it.
        /// </summary>
        private const string SuccessElement = "GetCapabilitiesSuccess";
        private const string MaxDevices = "MaxDevices";
        private const string Recordingcapacity = "RecordingCapacity";
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrCapabilitiesClient(IBasicAuthenticationWebTaskClient webTaskClient, INvrRequestBuilder nvrRequestBuilder)
        {
            this.webTaskClient = webTaskClient;
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        public async Task<NvrCapabilities> GetCapabilitiesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info($"Get capabilities for NVR {device}.");

            // The capabilities query carries no parameters, so null is passed as the parameter
            // dictionary.
            var request = await this.nvrRequestBuilder.BuildUriAsync(device, GetCapabilitiesUrl, null);
            return await this.RunGetCapabilitiesAsync(request, device.Credentials, ct);
        }

        public async Task<NvrCapabilities> GetCapabilitiesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Log.Info($"Get capabilities for NVR {connectionInfo}.");

            var request = await this.nvrRequestBuilder.BuildUriAsync(connectionInfo, GetCapabilitiesUrl, null);
            return await this.RunGetCapabilitiesAsync(request, credentials, ct);
        }

        private async Task<NvrCapabilities> RunGetCapabilitiesAsync(Uri request, NetworkCredential credentials, CancellationToken ct)
        {
            try
            {
                var responseBody = await this.webTaskClient.GetStringAsync(request, credentials, ct);
                return ParseGetCapabilitiesResponse(responseBody);
            }
            catch (WebException e)
            {
                // The log line records the request URI, and the NvrException keeps the original
                // message with the WebException as its inner exception.
                Log.Warn($"Failed to get capabilities on NVR {request}.");
                throw new NvrException(e.Message, e);
            }
        }

        private static NvrCapabilities ParseGetCapabilitiesResponse(string response)
        {
            Parameter.RequiresNotNull(response, nameof(response));
            XElement root = NvrResponseParser.GetDocumentRoot(response);
            // The NVR's error details are parsed and logged first, while the thrown exception
            // carries the raw response text for diagnosis.
            if (!NvrResponseParser.IsNodePresent(root, SuccessElement))
            {
                Log.Warn(NvrResponseParser.ParseErrorResponse(root));
                throw new NvrException($"Failed to parse the get capabilities response for NVR.\n{response}");
            }

            // Both values are read as numbers and explicitly cast to int; the MaxDevices element
            // supplies maxCameras.
            int maxCameras = (int)NvrResponseParser.GetElementValueAsNumber(root, MaxDevices);
            int recordingCapacity = (int)NvrResponseParser.GetElementValueAsNumber(root, Recordingcapacity);

            return new NvrCapabilities(maxCameras, recordingCapacity);
        }
    }
}
