/*
 * Contract for site telemetry: counting cameras and non-camera devices, and reporting camera or
 * storage error details for a given camera along with the TrackData the caller supplies.
 */
using Common.Telemetry;
using System.Threading.Tasks;

namespace CameraCompanion.Telemetry
{
    public interface ISiteInformationTracker
    {
        Task TrackAllNonCameraDevicesAsync();
        void TrackNumberOfCameras();
        void TrackNumberOfNonCameraDevices();
        Task TrackCameraErrorInformationAsync(Cameras.Camera camera, TrackData trackData);
        Task TrackStorageErrorInformationAsync(Cameras.Camera camera, TrackData trackData);
    }
}
