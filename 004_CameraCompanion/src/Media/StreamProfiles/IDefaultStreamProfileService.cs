using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Service that provides getters for the stream profile names that are in use
    /// for CC's automatic stream profiles.
    /// </summary>
    public interface IDefaultStreamProfileService
    {
        /// <summary>
        /// Prefix of the stream profile name used by the site service for recordings due to motion.
        /// </summary>
        string DefaultMotionProfileNamePrefix { get; }

        /// <summary>
        /// Prefix of the stream profile name used by the site service for continuous recordings.
        /// </summary>
        string DefaultContinuousProfileNamePrefix { get; }

        /// <summary>
        /// Prefix of the stream profile name used by the site service for high stream profiles
        /// </summary>
        string DefaultHighProfileNamePrefix { get; }

        /// <summary>
        /// Prefix of the stream profile name used by the site service for low stream profiles
        /// </summary>
        string DefaultLowProfileNamePrefix { get; }

        /// <summary>
        /// Frame rate of streamprofiles for MTD and CR creation.
        /// </summary>
        int DefaultHighStreamProfileFrameRate { get; }

        /// <summary>
        /// Frame rate of streamprofiles for LR creation.
        /// </summary>
        int DefaultLowStreamProfileFrameRate { get; }

        /// <summary>
        /// Get the name of the high stream profile that is in use for a given camera.
        /// </summary>
        /// <param name="camera">The camera to check for.</param>
        /// <returns>The name of the current high stream profile that is associated with the camera.</returns>
        Task<string> GetDefaultHighProfileNameAsync(VapixCamera camera);

        /// <summary>
        /// Get the name of the low stream profile that is in use for a given camera.
        /// </summary>
        /// <param name="camera">The camera to check for.</param>
        /// <returns>The name of the current low stream profile that is associated with the camera.</returns>
        Task<string> GetDefaultLowProfileNameAsync(VapixCamera camera);

        /// <summary>
        /// Get the name of the old default stream profile that would be selected for motion 
        /// detection based recordings.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        /// <returns>the name of the stream profile for motion detection based recordings</returns>
        string GetOldDefaultMotionProfileName(VapixCamera camera);

        /// <summary>
        /// Get the name of the old default stream profile that would be selected for continuous 
        /// recordings.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        /// <returns>the name of the stream profile for continuous recordings</returns>
        string GetOldDefaultContinuousProfileName(VapixCamera camera);

        /// <summary>
        /// Get the name of the default stream profile that would be selected for motion 
        /// detection based recordings.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        /// <returns>the name of the stream profile for motion detection based recordings</returns>
        Task<string> GetDefaultMotionProfileNameAsync(VapixCamera camera);

        /// <summary>
        /// Get the name of the default stream profile that would be selected for continuous 
        /// recordings.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        /// <returns>the name of the stream profile for continuous recordings</returns>
        Task<string> GetDefaultContinuousProfileNameAsync(VapixCamera camera);

        /// <summary>
        /// Get the default high stream profile that would be used for motion detection based recordings.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        /// <returns>The default high stream profile that CC fills in, but not necessarily the one that is actually chosen for motion detection.</returns>
        Task<StreamProfile> GetDefaultHighStreamProfileAsync(VapixCamera camera);

        /// <summary>
        /// Get the default low stream profile that would be used for continuous recordings.
        /// </summary>
        /// <param name="camera">The camera to check.</param>
        /// <returns>The default low stream profile that CC fills in, but not necessarily the one that is actually chosen for continuous recordings.</returns>
        Task<StreamProfile> GetDefaultLowStreamProfileAsync(VapixCamera camera);

        /// <summary>
        /// Check the quality of a stream profile name.
        /// </summary>
        /// <param name="streamProfileName">The stream profile name to get information about.</param>
        /// <returns>The quality of the stream profile.</returns>
        StreamProfileQuality GetStreamProfileQuality(string streamProfileName);

        /// <summary>
        /// Resolves the high profile name from device facts without a camera object. The two flags
        /// can change how the name is built.
        /// </summary>
        Task<string> GetDefaultHighProfileNameAsync(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        /// <summary>
        /// Resolves the low profile name from device facts without a camera object. Builds the name
        /// in the same way as the high variant.
        /// </summary>
        Task<string> GetDefaultLowProfileNameAsync(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        /// <summary>
        /// Check if a stream profile is a profile for a camera.
        /// </summary>
        /// <param name="streamProfile">The stream profile to check.</param>
        /// <param name="camera">The camera to check.</param>
        Task<bool> IsProfileForAsync(StreamProfile streamProfile, VapixCamera camera);
    }
}
