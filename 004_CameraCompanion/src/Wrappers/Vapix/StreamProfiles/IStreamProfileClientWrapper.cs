/*
 * Declares stream profile operations on a device: get, create and remove work on batches, while
 * update handles a single profile.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Wrappers.Vapix.StreamProfiles
{
    /// <summary>
    /// HTTP client for creating, retrieving, updating and removing stream profiles.
    /// </summary>
    public interface IStreamProfileClientWrapper
    {
        /// <summary>
        /// Profiles are requested by name, and the caller supplies which names to fetch.
        /// </summary>
        Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(
            Device device, IEnumerable<string> streamProfileNames, CancellationToken ct);


        Task CreateStreamProfilesAsync(Device device, 
            IEnumerable<StreamProfile> streamProfiles, CancellationToken ct);


        Task UpdateStreamProfileAsync(Device device, 
            StreamProfile streamProfile, CancellationToken ct);


        /// <summary>
        /// Removal works by profile name and takes a read-only collection rather than profile
        /// objects.
        /// </summary>
        Task RemoveStreamProfilesAsync(Device device, 
            IReadOnlyCollection<string> streamProfileNames, CancellationToken ct);
    }
}
