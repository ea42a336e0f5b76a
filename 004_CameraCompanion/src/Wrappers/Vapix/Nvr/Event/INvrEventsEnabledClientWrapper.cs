using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Event
{
    /// <summary>
    /// Turns event delivery for one camera on or off on an NVR. The camera is picked by its serial
    /// number, not by a Device object, so the camera need not be connected.
    /// </summary>
    internal interface INvrEventsEnabledClientWrapper
    {

        /// <summary>
        /// Disables events by camera serial number.
        /// </summary>
        /// <param name="nvr">NVR</param>
        /// <param name="cameraSerialNumber">Camera Serial Number</param>
        /// <param name="ct">Platform timeout cancellation tokens.</param>
        /// <returns>TaskCompleats..</returns>
        Task DisableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct);

        /// <summary>
        /// Enables events by camera serial number.
        /// </summary>
        /// <param name="nvr">NVR</param>
        /// <param name="cameraSerialNumber">Camera Serial Number</param>
        /// <param name="ct">Platform timeout cancellation tokens.</param>
        /// <returns>TaskCompleats..</returns>
        Task EnableAsync(Device nvr, string cameraSerialNumber, CancellationToken ct);
    }
}
