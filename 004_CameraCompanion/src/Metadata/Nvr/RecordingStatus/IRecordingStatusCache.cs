/*
 * Asynchronously reports whether the device with a given serial number has a recording error.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Metadata.Nvr.RecordingStatus
{
    public interface IRecordingStatusCache
    {
        Task<bool> HasErrorAsync(string serialNumber);
    }
}
