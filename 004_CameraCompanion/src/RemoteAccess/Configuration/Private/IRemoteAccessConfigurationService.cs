/*
 * Contract for a service that reports which kind of Remote Access application it handles. It
 * enables, disables and checks Remote Access on a camera and syncs with the application's status,
 * each as a cancellable asynchronous operation.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Installation;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal interface IRemoteAccessConfigurationService
    {
        RemoteAccessApplicationType RemoteAccessApplicationType { get; }

        Task EnableRemoteAccessOnCamerasAsync(Camera camera, CancellationToken ct);

        Task DisableRemoteAccessAsync(Camera camera, CancellationToken ct);

        Task CheckStatusAsync(Camera camera, CancellationToken ct);

        Task SyncWithApplicationStatusAsync(Camera camera, CancellationToken ct);
    }
}
