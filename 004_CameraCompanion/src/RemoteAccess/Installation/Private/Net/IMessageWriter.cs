/*
 * Declares the internal counterpart of IMessageReader: it writes one SetupRequest to a stream
 * wrapper and returns no value.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IMessageWriter
    {
        Task WriteAsync(
            SetupRequest request,
            IStreamWrapper stream,
            CancellationToken ct);
    }
}
