/*
 * Defines stream profile operations on a device: lookup by one name or by a set of names,
 * creation, update, removal and listing of names. It also has queries scoped to a camera that
 * return high and low profiles, or new and old profiles. Every method takes a CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Service responsible for all operations on stream profiles on a device.
    /// </summary>
    public interface IStreamProfileService
    {
        Task<StreamProfile> TryGetStreamProfileAsync(Device device, string streamProfileName, CancellationToken ct);

        Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(Device device, IEnumerable<string> streamProfileNames, CancellationToken ct);

        /// <summary>
        /// Takes a VapixCamera instead of a Device, unlike the create, update and remove calls.
        /// </summary>
        Task<IEnumerable<StreamProfile>> GetHighAndLowStreamProfilesAsync(VapixCamera camera, CancellationToken ct);

        Task<IEnumerable<StreamProfile>> GetNewAndOldStreamProfilesAsync(VapixCamera camera, CancellationToken ct);

        Task CreateStreamProfilesAsync(Device device, bool isMultipleViewDevice, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct);

        Task UpdateStreamProfileAsync(Device device, StreamProfile profile, CancellationToken ct);

        Task RemoveStreamProfilesAsync(Device device, IEnumerable<StreamProfile> profilesToRemove, CancellationToken ct);

        Task<IReadOnlyCollection<string>> GetStreamProfileNamesAsync(Device device, CancellationToken ct);
    }
}
