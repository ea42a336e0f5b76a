/*
 * Declares an internal cancellable step that configures proxy settings through a caller-supplied
 * stream wrapper, taking no other input.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Installation.Private.Net;

    internal interface IProxyConfigurationService
    {
        Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct);
    }
}
