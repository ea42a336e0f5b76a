/*
 * Cleans up settings for any number of camera ids passed as params.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Settings;

public interface ICameraSettingHandler
{
    void Cleanup(params CameraId[] cameraIds);
}
