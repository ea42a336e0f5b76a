/*
 * Asynchronously restarts a camera's recordings and accepts a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.ActionRules
{
    internal interface IRecordingsRestarter
    {
        Task RestartRecordingsAsync(Camera camera, CancellationToken ct);
    }
}
