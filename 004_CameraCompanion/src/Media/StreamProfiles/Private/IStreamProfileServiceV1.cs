/*
 * Internal stream profile operations that mirror the device methods of IStreamProfileService. It
 * adds GetStreamProfilesAsync for a list of names and uses GetAllStreamProfileNamesAsync for name
 * listing. It has no queries scoped to a camera.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal interface IStreamProfileServiceV1
    {
        Task<StreamProfile> TryGetStreamProfileAsync(Device device, string streamProfileName, CancellationToken ct);

        Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(Device device, 
            IEnumerable<string> streamProfileNames, CancellationToken ct);

        /// <summary>
        /// Takes the same arguments as GetStreamProfilesContainingNamesAsync and differs from it
        /// only in name.
        /// </summary>
        Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(Device device, IEnumerable<string> streamProfileNames, 
            CancellationToken ct);

        /// <summary>
        /// Same parameters as IStreamProfileService.CreateStreamProfilesAsync, including the
        /// isMultipleViewDevice flag.
        /// </summary>
        Task CreateStreamProfilesAsync(Device device, bool isMultipleViewDevice, 
            IEnumerable<StreamProfile> streamProfilesToAdd, CancellationToken ct);

        Task UpdateStreamProfileAsync(Device device, StreamProfile profile, CancellationToken ct);

        Task RemoveStreamProfilesAsync(Device device, IEnumerable<StreamProfile> profilesToRemove, CancellationToken ct);

        Task<IReadOnlyCollection<string>> GetAllStreamProfileNamesAsync(Device device, CancellationToken ct);
    }
}
