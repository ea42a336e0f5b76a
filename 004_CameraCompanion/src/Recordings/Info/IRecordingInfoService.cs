/*
 * Fetches, asynchronously, the read-only list of recording info entries for one camera id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Info
{
    public interface IRecordingInfoService
    {
        Task<IReadOnlyList<IRecordingInfo>> GetRecordingInfoListAsync(CameraId cameraId);
    }
}
