/*
 * Declares an internal cancellable step that configures a web port through a caller-supplied
 * stream wrapper; the port is an unsigned value.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Installation.Private.Net;

    internal interface IPortConfigurationService
    {
        Task ConfigureAsync(
            IStreamWrapper stream,
            uint webPort,
            CancellationToken ct);
    }
}
