using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Axis.Core.Contracts;
using Axis.MediaStreaming.DataStreaming;
using Axis.MediaStreaming.Protocols.Http;
using HttpRequest = Axis.MediaStreaming.Protocols.Http.HttpRequest;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    /// <summary>
    /// Reads the request the video element sends for the address UrlBuilder made, e.g.
    /// "GET /?mode=liveview&amp;connections={guid} HTTP/1.0" or, for playback,
    /// "GET /?mode=playback&amp;connections={guid}&amp;position={ticks} HTTP/1.0".
    /// </summary>
    internal class StreamingRequestParser : IStreamingRequestParser
    {
        private const int MaxRequestLength = 8192;
        private const string EndOfHead = "\r\n\r\n";

        public async Task<StreamingRequest> ParseAsync(ReadDataAsync readDataAsync, CancellationToken ct)
        {
            Parameter.RequiresNotNull(readDataAsync);

            var head = new StringBuilder();

            // One byte at a time, so nothing after the request head is taken from the channel.
            while (!head.ToString().EndsWith(EndOfHead, StringComparison.Ordinal))
            {
                if (head.Length >= MaxRequestLength)
                {
                    throw new StreamingRequestException("The request head is too long.");
                }

                byte[] data;
                try
                {
                    data = (await readDataAsync(1, ct)).ToArray();
                }
                catch (DataStreamingException e)
                {
                    throw new StreamingRequestException("Could not read the request.", e);
                }

                if (data.Length == 0)
                {
                    throw new StreamingRequestException("The client closed the connection before the request was complete.");
                }

                head.Append((char)data[0]);
            }

            HttpRequest httpRequest;
            try
            {
                httpRequest = HttpRequest.Parse(head.ToString());
            }
            catch (FormatException e)
            {
                throw new StreamingRequestException("The request is no HTTP request.", e);
            }

            return Parse(httpRequest);
        }

        public StreamingRequest Parse(HttpRequest httpRequest)
        {
            Parameter.RequiresNotNull(httpRequest);

            if (!string.Equals(httpRequest.Method, "GET", StringComparison.OrdinalIgnoreCase))
            {
                throw new StreamingRequestException($"Method {httpRequest.Method} is not supported.");
            }

            var queryStart = httpRequest.RequestUri.IndexOf('?');
            var query = HttpUtility.ParseQueryString(queryStart < 0 ? string.Empty : httpRequest.RequestUri.Substring(queryStart + 1));

            if (!Guid.TryParse(query["connections"], out var identifier))
            {
                throw new StreamingRequestException($"No connection point identifier in {httpRequest.RequestUri}.");
            }

            switch (query["mode"])
            {
                case "liveview":
                    return new StreamingRequest(identifier, null);

                case "playback":
                    if (!long.TryParse(query["position"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var ticks) || ticks < 0)
                    {
                        throw new StreamingRequestException($"No valid playback position in {httpRequest.RequestUri}.");
                    }

                    return new StreamingRequest(identifier, TimeSpan.FromTicks(ticks));

                default:
                    throw new StreamingRequestException($"Mode {query["mode"]} is not supported.");
            }
        }
    }
}
