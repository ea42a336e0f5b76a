using System;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ErrorStatus
{
    /// <summary>
    /// Collects camera errors and publishes them.
    /// </summary>
    public interface ICameraErrorService
    { 
        IObservable<ICameraError> CameraError { get; }
        /// <summary>
        /// Async because reporting may query the camera.
        /// </summary>
        Task ReportErrorAsync(Camera camera, Exception exception);
        /// <summary>
        /// Validation errors come already built and are published directly.
        /// </summary>
        void ReportValidationError(ICameraError cameraError);
    }
}
