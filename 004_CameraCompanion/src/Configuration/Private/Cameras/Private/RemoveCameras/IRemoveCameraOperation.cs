/*
 * Describes one removal step: its OperationOrder, an async check on whether to run for a camera
 * and options, and a cancellable execution that returns success.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Configuration.Operations.RemoveCameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal interface IRemoveCameraOperation
    {
        OperationOrder OperationOrder { get; }

        Task<bool> ShouldExecuteAsync(CameraCompanion.Cameras.Camera camera, RemoveCameraOptions options);

        Task<bool> ExecuteAsync(CameraCompanion.Cameras.Camera camera, RemoveCameraOptions options, CancellationToken ct);
    }
}
