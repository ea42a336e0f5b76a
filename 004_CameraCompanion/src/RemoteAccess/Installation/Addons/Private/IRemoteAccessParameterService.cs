/*
 * Declares an internal cancellable step that sends a single parameter string through a
 * caller-supplied stream wrapper.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Installation.Private.Net;

    internal interface IRemoteAccessParameterService
    {
        Task SetParameterAsync(
            IStreamWrapper stream,
            string parameter,
            CancellationToken ct);
    }
}
