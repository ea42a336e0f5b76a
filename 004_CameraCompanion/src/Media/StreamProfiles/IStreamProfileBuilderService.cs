using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Service responsible for building default stream profile representations to be used when programming pre-
    /// and post-alarm buffered recordings.
    /// </summary>
    public interface IStreamProfileBuilderService
    {
        /// <summary>
        /// Builds the default stream profiles based on the supported recording types of "motion" and "continuous."
        /// </summary>
        /// <param name="camerasSameSerial">The list of cameras, residing on the same device (same serial number) 
        /// as the camera in the StreamProfileParameters, to build a stream profile for.</param>
        /// <param name="ct">cancel token</param>
        /// <returns>A list of locally created default MTD and CR stream profiles.</returns>
        Task<IReadOnlyList<StreamProfile>> BuildMissingDefaultNonStreamStorageStreamProfilesAsync(
            IEnumerable<VapixCamera> camerasSameSerial, CancellationToken ct);

        /// <summary>
        /// Builds the default stream profiles (Continuous, Motion, High, Low), overwriting any existing profiles with 
        /// the same name on the database.
        /// </summary>
        /// <param name="streamProfileParameters">The parameters with which to build the stream profiles.</param>
        /// <param name="ct">cancel token</param>
        /// <returns>The built stream profiles</returns>
        Task<IReadOnlyCollection<StreamProfile>> BuildMissingDefaultStreamStorageStreamProfilesAsync(
            StreamProfileParameters streamProfileParameters, CancellationToken ct);

        /// <summary>
        /// Gets the high stream profile for the camera; the token cancels the lookup.
        /// </summary>
        Task<StreamProfile> GetHighStreamProfileAsync(VapixCamera camera, CancellationToken ct);

        /// <summary>
        /// Gets the low stream profile for the camera; the token cancels the lookup.
        /// </summary>
        Task<StreamProfile> GetLowStreamProfileAsync(VapixCamera camera, CancellationToken ct);
    }
}
