/*
 * Reads and writes Vmd3 configuration by camera, by device or by video source index. The camera
 * read takes a flag for devices that have multiple ports but not multiple views. A batch read
 * takes the number of video sources to fetch.
 */
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Vmd3
{
    internal interface IVmd3ConfigurationService
    {
        Task<Vmd3Configuration> GetConfigurationAsync(Cameras.Camera camera, bool isMultiplePortButNotMultipleViewDevice, CancellationToken ct);
        /// <summary>
        /// This device overload returns the configuration as a string, not as a parsed
        /// Vmd3Configuration.
        /// </summary>
        Task<string> GetConfigurationAsync(Device device, CancellationToken ct);
        Task UpdateConfigurationAsync(Device device, int videoSourceIndex, Vmd3Configuration configuration, CancellationToken ct);
        Task<IReadOnlyList<Vmd3Configuration>> GetConfigurationForVideoSourcesAsync(Device device, int nbrOfVideoSources, CancellationToken ct);
    }
}
