/*
 * Declares checks of a camera count against a per-site limit, together with the default limit.
 */
namespace CameraCompanion.Sites {
    public interface ICamerasPerSiteLimitService {
        bool CameraLimitReached(int cameraNumber);
        bool CameraLimitExceeded(int cameraNumber);
        int DefaultCameraLimit { get; }
    }
}
