/*
 * Retrieves NvrInfoBase records for a given camera as an asynchronous, cancellable sequence.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal interface INvrInfoRetriever
    {
        Task<IEnumerable<NvrInfoBase>> GetNvrInfosAsync(Camera camera, CancellationToken ct);
    }
}
