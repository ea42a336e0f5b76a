/*
 * Implements device operations on top of the shared NorraRia client. Each method checks its
 * arguments, asks the request builder for a Request, sends it with the verb the operation needs,
 * and turns the HTTP result into a Response. Methods that return data check for their expected
 * success code, read the body as a string and hand it to the response parser; any other code goes
 * through ResponseStatusConverter. HttpRequestException is turned into a Response, but
 * cancellation exceptions are not caught and reach the caller. The event topic methods instead
 * pass the request and an expected status code to helper overloads on the shared client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Common;
using Axis.Core.Contracts;
using NorraRia.Internal;

namespace NorraRia.Inventory.Devices.Private
{
    internal class DevicesClient : IDevicesClient
    {
        /// <summary>
        /// Performs the HTTP calls; the builder only creates requests and the parser only reads
        /// strings.
        /// </summary>
        private readonly INorraRiaClient connectClient;
        private readonly IDeviceRequestBuilder requestBuilder;
        private readonly IDeviceResponseParser responseParser;

        public DevicesClient(
            INorraRiaClient connectClient,
            IDeviceRequestBuilder requestBuilder,
            IDeviceResponseParser responseParser)
        {
            this.connectClient = connectClient;
            this.requestBuilder = requestBuilder;
            this.responseParser = responseParser;
        }
        
        /// <inheritdoc />
        public async Task<Response<IReadOnlyList<DeviceDto>>> GetAllDevicesAsync(CancellationToken ct)
        {
            try
            {
                var getRequest = requestBuilder.BuildGetDevicesRequest();
                var response = await connectClient.GetAsync(getRequest, ct);
                // Only 200 counts as success here, so the body is read only for a 200 reply; a
                // 404, for example, becomes NotFound with no data.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<IReadOnlyList<DeviceDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                // The body is read only after the status check, so error replies never reach the
                // parser.
                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseGetDevicesResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<IReadOnlyList<DeviceDto>>(e);
            }
        }

        /// <inheritdoc />
        public async Task<Response<DeviceDto>> AddDeviceAsync(
            string deviceSerial,
            string deviceName,
            string agentId,
            string folderId,
            CancellationToken ct)
        {
            // These checks sit outside the try block, so they are not covered by the
            // HttpRequestException handler.
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerial);
            Parameter.RequiresNotNullOrWhiteSpace(deviceName);
            Parameter.RequiresNotNullOrWhiteSpace(agentId);
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            try
            {
                // External systems are sent as null; the agent and folder ids are wrapped as
                // references.
                var deviceToAddDto = new DeviceToAddDto(deviceSerial, deviceName, new ReferenceDto(agentId), new ReferenceDto(folderId), null);
                var postRequest = requestBuilder.BuildAddDeviceRequest(deviceToAddDto);
                var response = await connectClient.PostAsync(postRequest, ct);

                // Add accepts both 200 and 202 before parsing the body; any other code, including
                // 201, is mapped by the converter without reading the body.
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted)
                {
                    return new Response<DeviceDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                // A body that fails to parse comes back from the parser as ProtocolError, not as
                // an exception.
                return responseParser.ParseAddDeviceResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<DeviceDto>(e);
            }
        }
        
        /// <inheritdoc />
        public async Task<Response<DeviceDto>> GetDeviceAsync(string deviceId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);

            try
            {
                var request = requestBuilder.BuildGetDeviceRequest(deviceId);
                // Sends a GET to "/devices/{id}" with the id escaped; 200 is the only code that
                // leads to parsing.
                var response = await connectClient.GetAsync(request, ct);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<DeviceDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }
                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseGetDeviceResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<DeviceDto>(e);
            }   
        }

        /// <inheritdoc />
        public async Task<Response> UpdateDeviceAsync(string deviceId, string folderId, CancellationToken ct, string newDeviceName = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            try
            {
                // The folder id is mandatory because the update body requires it; newDeviceName
                // may be null.
                var deviceToUpdateDto = new DeviceToUpdateDto(new ReferenceDto(folderId), newDeviceName);
                var postRequest = requestBuilder.BuildUpdateDeviceRequest(deviceId, deviceToUpdateDto);
                // The update is sent as POST and no body is read: the status alone, mapped by the
                // converter, is the result, so any 2xx gives Ok.
                var response = await connectClient.PostAsync(postRequest, ct);
                return new Response(ResponseStatusConverter.Convert(response.StatusCode));
            }
            catch (HttpRequestException e)
            {
                // Unlike the data methods, network failures here report NetworkError with only the
                // exception message.
                return new Response(ResponseStatus.NetworkError, e.Message);
            }
        }

        /// <inheritdoc />
        public async Task<Response> RemoveDeviceAsync(string deviceId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            try
            {
                var request = requestBuilder.BuildRemoveDeviceRequest(deviceId);
                // Sent as DELETE to the same URI used for get and update; the reply body is
                // ignored.
                var response = await connectClient.DeleteAsync(request, ct);
                return new Response(ResponseStatusConverter.Convert(response.StatusCode));
            }
            catch (HttpRequestException e)
            {
                return new Response(ResponseStatus.NetworkError, e.Message);
            }
        }
        
        /// <inheritdoc />
        public async Task<Response<IReadOnlyList<DeviceDto>>> GetDevicesFromFolderAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            try
            {
                var getRequest = requestBuilder.BuildGetDevicesFromFolderRequest(folderId);
                var response = await connectClient.GetAsync(getRequest, ct);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<IReadOnlyList<DeviceDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseGetDevicesFromFolderResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<IReadOnlyList<DeviceDto>>(e);
            }
        }

        /// <inheritdoc />
        public Task<Response<IReadOnlyList<DeviceTopicsResponseDto>>> GetDeviceEventTopicsAsync(string deviceId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);

            // No topic DTO is passed, so the request has no body; unlike the other reads this
            // method has no try block, so exceptions from the shared client are not converted
            // here.
            var request = requestBuilder.BuildDeviceTopicsRequest(deviceId);
            return connectClient.SendGetAndParseAsync<IReadOnlyList<DeviceTopicsResponseDto>>(request, HttpStatusCode.OK, ct);
        }

        /// <inheritdoc />
        public Task<Response> AddDeviceEventTopicAsync(string deviceId, string eventTopic, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            Parameter.RequiresNotNullOrWhiteSpace(eventTopic);

            var request = requestBuilder.BuildDeviceTopicsRequest(deviceId, new DeviceTopicToAddRequestDto(eventTopic));
            // The expected status for adding a topic is 201 Created.
            return connectClient.PostAsync(request, HttpStatusCode.Created, ct);
        }

        /// <inheritdoc />
        public Task<Response> RemoveDeviceEventTopicAsync(string deviceId, string topicId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            Parameter.RequiresNotNullOrWhiteSpace(topicId);

            var request = requestBuilder.BuildRemoveDeviceTopicRequest(deviceId, topicId);
            // Removing a topic expects 204 No Content.
            return connectClient.DeleteAsync(request, HttpStatusCode.NoContent, ct);
        }
    }
}
