/*
 * Builds the extra headers sent with a stream request: an empty dictionary unless the stream is
 * tunneled, when the serial number is added under the device-id key.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;

namespace CameraCompanion.Media.Streaming.Private
{
    internal static class AdditionalStreamingHeaders
    {
        private const string DeviceIdHeaderKey = "x-device-id";

        public static IReadOnlyDictionary<string, string> GetHeaders(bool isTunneled, string serialNumber)
        {
            // The serial number is checked before the tunnel test, so it is validated even when it
            // goes unused.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            var result = new Dictionary<string, string>();

            if (isTunneled)
            {
                result.Add(DeviceIdHeaderKey, serialNumber);
            }

            return result;
        }
    }
}
