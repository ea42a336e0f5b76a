/*
 * Declares an internal cancellable step that configures an address through a stream wrapper the
 * caller passes in.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IAddressConfigurationService
    {
        Task ConfigureAsync(
            IStreamWrapper stream,
            CancellationToken ct);
    }
}
