using System;
using System.Threading.Tasks;
using CompanionRecordings = CameraCompanion.Recordings;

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
        /// <summary>
        /// The error status last set for the camera; None when nothing is set.
        /// </summary>
        CameraErrorStatus GetStatus(Camera camera);
        void SetStatus(Camera camera, CameraErrorStatus status, string message);
        /// <summary>
        /// How a recording search that lost contact with the camera is reported.
        /// </summary>
        CompanionRecordings.SearchResultType GetSearchResultTypeFromException(Camera camera, Exception exception);
    }
}
