/*
 * Declares two ways to get a streaming request: asynchronously from a ReadDataAsync source with
 * cancellation, or synchronously from an HTTP request that has already been parsed.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming.DataStreaming;
using Axis.MediaStreaming.Protocols.Http;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal interface IStreamingRequestParser
    {
        Task<StreamingRequest> ParseAsync(ReadDataAsync readDataAsync, CancellationToken ct);

        StreamingRequest Parse(HttpRequest httpRequest);
    }
}
