using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.CrashDebug
{
    /// <summary>
    /// Debug HTTP client wrapper.
    /// </summary>
    public interface IDebugClientWrapper
    {
        /// <summary>
        /// Gets the crash debug data as a stream.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns><see cref="Stream"/>.</returns>
        Task<Stream> GetCrashDebugStreamAsync(Device device, CancellationToken ct);
    }
}
