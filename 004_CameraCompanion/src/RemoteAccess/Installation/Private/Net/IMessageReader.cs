/*
 * Declares the internal reader that turns data from a stream wrapper into one SetupResponse per
 * call.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IMessageReader
    {
        Task<SetupResponse> ReadAsync(
            IStreamWrapper stream, 
            CancellationToken ct);
    }
}
