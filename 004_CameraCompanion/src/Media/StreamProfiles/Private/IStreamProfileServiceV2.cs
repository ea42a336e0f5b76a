/*
 * A smaller internal variant that offers lookup by one name or several names, listing of all
 * names, and creation. Its CreateStreamProfilesAsync takes no isMultipleViewDevice flag, and it
 * has no update or remove.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal interface IStreamProfileServiceV2
    {
        Task<StreamProfile> TryGetStreamProfileAsync(Device device, string streamProfileName, CancellationToken ct);

        Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(Device device,
            IEnumerable<string> streamProfileNames, CancellationToken ct);

        Task<IReadOnlyCollection<string>> GetAllStreamProfileNamesAsync(Device device, CancellationToken ct);

        Task CreateStreamProfilesAsync(Device device, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct);
    }
}
