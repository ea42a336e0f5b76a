/*
 * Provides stream profile operations using only the client wrapper. Each read asks the wrapper for
 * profiles and shapes the result in memory, either by requesting one name or by requesting with an
 * empty name list and filtering locally. Profile creation passes straight through, with a warning
 * logged on failure.
 */
using CameraCompanion.Devices;
using CameraCompanion.Wrappers.Vapix.StreamProfiles;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal class StreamProfileServiceV2 : IStreamProfileServiceV2
    {
        private readonly IStreamProfileClientWrapper streamProfileClientWrapper;

        public StreamProfileServiceV2(IStreamProfileClientWrapper streamProfileClientWrapper)
        {
            this.streamProfileClientWrapper = streamProfileClientWrapper;
        }

        /// <summary>
        /// SingleOrDefault returns null when the wrapper returns no profile and throws
        /// InvalidOperationException when it returns more than one.
        /// </summary>
        public async Task<StreamProfile> TryGetStreamProfileAsync(Device device, string streamProfileName, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfileName, nameof(streamProfileName));

            var streamProfiles = await this.streamProfileClientWrapper.GetStreamProfilesAsync(device, new List<string>() { streamProfileName }, ct);
            return streamProfiles.SingleOrDefault();
        }

        public async Task<IReadOnlyCollection<string>> GetAllStreamProfileNamesAsync(Device device, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));

            // Passes an empty name list and returns the Name of every profile the wrapper sends
            // back, as a read-only list.
            return(await this.streamProfileClientWrapper.GetStreamProfilesAsync(device, Enumerable.Empty<string>(), ct))
                .Select(p => p.Name)
                .ToReadOnlyList();
        }

        /// <summary>
        /// Filtering is deferred and runs only when the caller enumerates the result. Each
        /// profile's name is checked for any of the given names as an ordinal, case-sensitive
        /// substring, and streamProfileNames is enumerated again for each profile.
        /// </summary>
        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(Device device, IEnumerable<string> streamProfileNames,CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfileNames, nameof(streamProfileNames));

            return (await this.streamProfileClientWrapper.GetStreamProfilesAsync(device, Enumerable.Empty<string>(), ct))
                 .Where(sp => streamProfileNames.Any(name => sp.Name.Contains(name)));
        }

        public async Task CreateStreamProfilesAsync(Device device, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfiles, nameof(streamProfiles));

            try
            {
                await streamProfileClientWrapper.CreateStreamProfilesAsync(device, streamProfiles, ct);
            }
            catch(VapixException ex)
            {
                // Logs the device and the exception text, then the bare throw rethrows while
                // keeping the original stack trace. Other exception types pass through without
                // being logged.
                Log.Warn($"Failed to create stream profiles on device: {device}, {ex}");
                throw;
            }
        }
    }
}
