using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    internal interface ICrashService
    {
        /// <summary>
        /// Waits until the device reports a crash and saves its dump; false when nothing was saved.
        /// </summary>
        Task<bool> WaitAndSaveAsync(string serialNumber, CancellationToken ct);
    }
}
