/*
 * Turns response bodies into Response objects that hold device DTOs. Each public parse method
 * calls one of two try-parse helpers and either wraps the result or reports ProtocolError when the
 * helper returns false. The helpers deserialize through the injected IJsonSerializer, log and
 * swallow Newtonsoft JSON exceptions, and treat a null result as a failure.
 */
using System.Collections.Generic;
using System.Linq;
using NorraRia.Common;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace NorraRia.Inventory.Devices.Private
{
    internal class DeviceResponseParser : IDeviceResponseParser
    {
        private readonly IJsonSerializer jsonSerializer;
        public DeviceResponseParser(IJsonSerializer jsonSerializer)
        {
            this.jsonSerializer = jsonSerializer;
        }

        public Response<IReadOnlyList<DeviceDto>> ParseGetDevicesResponse(string content)
        {
            return TryParseDevices(content, out var devices)
                ? new Response<IReadOnlyList<DeviceDto>>(devices)
                : new Response<IReadOnlyList<DeviceDto>>(ResponseStatus.ProtocolError);
        }
        
        public Response<IReadOnlyList<DeviceDto>> ParseGetDevicesFromFolderResponse(string content)
        {
            return TryParseDevices(content, out var devices)
                ? new Response<IReadOnlyList<DeviceDto>>(devices)
                : new Response<IReadOnlyList<DeviceDto>>(ResponseStatus.ProtocolError);
        }
        
        public Response<DeviceDto> ParseAddDeviceResponse(string content)
        {
            return TryParseDevice(content, out var device)
                ? new Response<DeviceDto>(device)
                : new Response<DeviceDto>(ResponseStatus.ProtocolError);
        }

        public Response<DeviceDto> ParseGetDeviceResponse(string content)
        {
            return TryParseDevice(content, out var device)
                ? new Response<DeviceDto>(device)
                : new Response<DeviceDto>(ResponseStatus.ProtocolError);
        }

        /// <summary>
        /// Returns false both on a Newtonsoft JsonException and when deserialization yields null,
        /// as it would for the body "null"; any other exception type reaches the caller.
        /// </summary>
        private bool TryParseDevice(string content, out DeviceDto device)
        {
            try
            {
                device = jsonSerializer.DeserializeObject<DeviceDto>(content);
                return device != null;
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                Log.Warn($"Failed to parse Norraria device. Error {e}.");
                device = null;
                return false;
            }
        }

        /// <summary>
        /// Any non-null result, even an empty list, returns true, so callers get Ok with zero
        /// devices; on a caught exception the out value is an empty read-only list rather than
        /// null.
        /// </summary>
        private bool TryParseDevices(string content, out IReadOnlyList<DeviceDto> devices)
        {
            try
            {
                devices = jsonSerializer.DeserializeObject<IReadOnlyList<DeviceDto>>(content);
                return devices != null;
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                Log.Warn($"Failed to parse NorraRia devices. Error {e}.");
                devices = Enumerable.Empty<DeviceDto>().ToList().AsReadOnly();
                return false;
            }
        }
    }
}
