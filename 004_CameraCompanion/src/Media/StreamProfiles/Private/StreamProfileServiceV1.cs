using CameraCompanion.Devices;
using CameraCompanion.Wrappers.Vapix.StreamProfiles;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    /// <summary>
    /// Stream profile operations of the older interface, done through the stream profile client wrapper:
    /// unknown names are left out of reads, names are matched by substring per requested name.
    /// </summary>
    internal class StreamProfileServiceV1 : IStreamProfileServiceV1
    {
        private readonly IStreamProfileClientWrapper streamProfileClientWrapper;

        public StreamProfileServiceV1(IStreamProfileClientWrapper streamProfileClientWrapper)
        {
            this.streamProfileClientWrapper = streamProfileClientWrapper;
        }

        public async Task<StreamProfile> TryGetStreamProfileAsync(Device device, string streamProfileName, CancellationToken ct)
        {
            RequiresNotNull(streamProfileName, nameof(streamProfileName));
            return (await GetStreamProfilesAsync(device, new[] { streamProfileName }, ct)).FirstOrDefault();
        }

        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(Device device,
            IEnumerable<string> streamProfileNames, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfileNames, nameof(streamProfileNames));

            var all = (await streamProfileClientWrapper.GetStreamProfilesAsync(device, Enumerable.Empty<string>(), ct)).ToList();
            return streamProfileNames.SelectMany(name => all.Where(p => p.Name.Contains(name))).ToList();
        }

        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(Device device, IEnumerable<string> streamProfileNames,
            CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfileNames, nameof(streamProfileNames));

            var all = (await streamProfileClientWrapper.GetStreamProfilesAsync(device, Enumerable.Empty<string>(), ct)).ToList();
            return streamProfileNames
                .Select(name => all.FirstOrDefault(p => p.Name == name))
                .Where(p => p != null)
                .ToList();
        }

        public async Task CreateStreamProfilesAsync(Device device, bool isMultipleViewDevice,
            IEnumerable<StreamProfile> streamProfilesToAdd, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfilesToAdd, nameof(streamProfilesToAdd));

            try
            {
                await streamProfileClientWrapper.CreateStreamProfilesAsync(device, streamProfilesToAdd, ct);
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to create stream profiles on device: {device} (multiple view: {isMultipleViewDevice}), {ex}");
                throw;
            }
        }

        public Task UpdateStreamProfileAsync(Device device, StreamProfile profile, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(profile, nameof(profile));
            return streamProfileClientWrapper.UpdateStreamProfileAsync(device, profile, ct);
        }

        public Task RemoveStreamProfilesAsync(Device device, IEnumerable<StreamProfile> profilesToRemove, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(profilesToRemove, nameof(profilesToRemove));
            Log.Info($"Removing stream profiles on {device}.");
            return streamProfileClientWrapper.RemoveStreamProfilesAsync(device, profilesToRemove.Select(p => p.Name).ToList(), ct);
        }

        public async Task<IReadOnlyCollection<string>> GetAllStreamProfileNamesAsync(Device device, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            return (await streamProfileClientWrapper.GetStreamProfilesAsync(device, Enumerable.Empty<string>(), ct))
                .Select(p => p.Name)
                .ToReadOnlyList();
        }
    }
}
