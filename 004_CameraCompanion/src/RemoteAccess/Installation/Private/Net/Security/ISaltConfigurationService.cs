/*
 * Declares an internal cancellable step that configures a salt through a caller-supplied stream
 * wrapper.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface ISaltConfigurationService
    {
        Task ConfigureAsync(
            IStreamWrapper stream,
            CancellationToken ct);
    }
}
