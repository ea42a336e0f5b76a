/*
 * Sends each stream profile read or write for a device to one of three back ends, chosen per call
 * from the device's cached connection info. Devices reached through a tunnel go straight to the V2
 * service or the client wrapper. Other devices try the V1 service first. All but the two camera
 * methods then retry against V2 or the wrapper, but only when V1 fails with a VapixException that
 * is an HTTP 404. Any other exception, and any exception from the fallback call, reaches the
 * caller.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Wrappers.Vapix.StreamProfiles;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    /// <summary>
    /// Responsibility: Retrieve and set stream profile info to a Device and its cameras.
    /// </summary>
    internal class StreamProfileService : IStreamProfileService
    {
        /// <summary>
        /// Read on every call by IsTunnelDeviceAsync to pick the route. The fields below are the
        /// back ends that calls are sent to.
        /// </summary>
        private readonly IDeviceConnectionInfoCache connectionInfoCache;
        private readonly IStreamProfileServiceV1 streamProfileServiceV1;
        private readonly IStreamProfileServiceV2 streamProfileServiceV2;
        private readonly IStreamProfileClientWrapper streamProfileClientWrapper;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;

        public StreamProfileService(
            IDeviceConnectionInfoCache connectionInfoCache,
            IStreamProfileServiceV1 streamProfileServiceV1,
            IStreamProfileServiceV2 streamProfileServiceV2,
            IStreamProfileClientWrapper streamProfileClientWrapper,
            IDefaultStreamProfileService defaultStreamProfileService)
        {
            this.connectionInfoCache = connectionInfoCache;
            this.streamProfileServiceV1 = streamProfileServiceV1;
            this.streamProfileServiceV2 = streamProfileServiceV2;
            this.streamProfileClientWrapper = streamProfileClientWrapper;
            this.defaultStreamProfileService = defaultStreamProfileService;
        }

        public async Task<StreamProfile> TryGetStreamProfileAsync(Device device, string streamProfileName, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfileName, nameof(streamProfileName));

            // A tunnelled device never tries V1, so the 404 fallback does not apply on this path.
            if (await IsTunnelDeviceAsync(device))
            {
                return await streamProfileServiceV2.TryGetStreamProfileAsync(device, streamProfileName, ct);
            }

            try
            {
                return await streamProfileServiceV1.TryGetStreamProfileAsync(device, streamProfileName, ct);
            }
            catch (Axis.Vapix.VapixException ex) when (ex.IsWebExceptionWithHttpStatusNotFound())
            {
                // The exception filter catches only a 404 from V1. The same request is then
                // repeated against V2 with the same token.
                return await streamProfileServiceV2.TryGetStreamProfileAsync(device, streamProfileName, ct);
            }
        }

        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(Device device, IEnumerable<string> streamProfileNames, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfileNames, nameof(streamProfileNames));

            if (await IsTunnelDeviceAsync(device))
            {
                return await streamProfileServiceV2.GetStreamProfilesContainingNamesAsync(device, streamProfileNames, ct);
            }

            try
            {
                return await streamProfileServiceV1.GetStreamProfilesContainingNamesAsync(device, streamProfileNames, ct);
            }
            catch (Axis.Vapix.VapixException ex) when (ex.IsWebExceptionWithHttpStatusNotFound())
            {
                return await streamProfileServiceV2.GetStreamProfilesContainingNamesAsync(device, streamProfileNames, ct);
            }
        }

        /// <summary>
        /// Fetches the camera's default high and low profile names, in that order and one after the
        /// other, before choosing the route. There is no 404 fallback here, so a V1 failure
        /// propagates to the caller.
        /// </summary>
        public async Task<IEnumerable<StreamProfile>> GetHighAndLowStreamProfilesAsync(VapixCamera camera, CancellationToken ct)
        {
            RequiresNotNull(camera, nameof(camera));
            string defaultHighProfile = await this.defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera);
            string defaultLowProfile = await this.defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);
            var profileNames = new[] { defaultHighProfile, defaultLowProfile };

            if (await IsTunnelDeviceAsync(camera.Device))
            {
                // Tunnelled devices go to the client wrapper directly rather than through
                // StreamProfileServiceV2.
                return await this.streamProfileClientWrapper.GetStreamProfilesAsync(camera.Device, profileNames, ct);
            }

            return await this.streamProfileServiceV1.GetStreamProfilesAsync(camera.Device, profileNames, ct);
        }

        public async Task<IReadOnlyCollection<string>> GetStreamProfileNamesAsync(Device device, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));

            if (await IsTunnelDeviceAsync(device))
            {
                return await streamProfileServiceV2.GetAllStreamProfileNamesAsync(device, ct);
            }

            try
            {
                return await streamProfileServiceV1.GetAllStreamProfileNamesAsync(device, ct);
            }
            catch (Axis.Vapix.VapixException ex) when (ex.IsWebExceptionWithHttpStatusNotFound())
            {
                return await streamProfileServiceV2.GetAllStreamProfileNamesAsync(device, ct);
            }
        }

        /// <summary>
        /// Returns both new and old stream profiles.
        /// </summary>
        public async Task<IEnumerable<StreamProfile>> GetNewAndOldStreamProfilesAsync(VapixCamera camera, CancellationToken ct)
        {
            RequiresNotNull(camera, nameof(camera));

            string defaultHighProfile = await this.defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera);
            string defaultLowProfile = await this.defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);
            string defaultMotionProfile = await this.defaultStreamProfileService.GetDefaultMotionProfileNameAsync(camera);
            string defaultContinuousProfile = await this.defaultStreamProfileService.GetDefaultContinuousProfileNameAsync(camera);

            // Names are ordered high, low, motion, continuous. As in
            // GetHighAndLowStreamProfilesAsync, non-tunnelled devices use V1 only.
            var profileNames = new[] { defaultHighProfile, defaultLowProfile, defaultMotionProfile, defaultContinuousProfile };

            if (await IsTunnelDeviceAsync(camera.Device))
            {
                return await this.streamProfileClientWrapper.GetStreamProfilesAsync(camera.Device, profileNames, ct);
            }

            return await this.streamProfileServiceV1.GetStreamProfilesAsync(
                camera.Device,
                profileNames,
                ct);
        }

        /// <summary>
        /// isMultipleViewDevice is passed only to V1; the tunnel path and the 404 fallback ignore
        /// it. The tunnel path calls the wrapper directly, while the fallback goes through V2,
        /// which logs a warning and rethrows on a VapixException.
        /// </summary>
        public async Task CreateStreamProfilesAsync(Device device, bool isMultipleViewDevice, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(streamProfiles, nameof(streamProfiles));

            if (await IsTunnelDeviceAsync(device))
            {
                await streamProfileClientWrapper.CreateStreamProfilesAsync(device, streamProfiles, ct);
                return;
            }

            try
            {
                await this.streamProfileServiceV1.CreateStreamProfilesAsync(device, isMultipleViewDevice, streamProfiles, ct);
            }
            catch (Axis.Vapix.VapixException ex) when (ex.IsWebExceptionWithHttpStatusNotFound())
            {
                await this.streamProfileServiceV2.CreateStreamProfilesAsync(device, streamProfiles, ct);
            }
        }

        /// <summary>
        /// On the tunnel path and after a V1 404, the wrapper is called with
        /// CancellationToken.None, so ct does not cancel the update there. Only the V1 attempt
        /// observes ct.
        /// </summary>
        public async Task UpdateStreamProfileAsync(Device device, StreamProfile profile, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(profile, nameof(profile));

            if (await IsTunnelDeviceAsync(device))
            {
                await this.streamProfileClientWrapper.UpdateStreamProfileAsync(device, profile, CancellationToken.None);
                return;
            }

            try
            {
                await this.streamProfileServiceV1.UpdateStreamProfileAsync(device, profile, ct);
            }
            catch (Axis.Vapix.VapixException ex) when (ex.IsWebExceptionWithHttpStatusNotFound())
            {
                await this.streamProfileClientWrapper.UpdateStreamProfileAsync(device, profile, CancellationToken.None);
            }
        }

        /// <summary>
        /// The wrapper takes profile names, so each profile is reduced to its Name and the names
        /// are materialised with ToList. V1 instead receives the profile objects.
        /// </summary>
        public async Task RemoveStreamProfilesAsync(Device device, IEnumerable<StreamProfile> profilesToRemove, CancellationToken ct)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNull(profilesToRemove, nameof(profilesToRemove));

            if (await IsTunnelDeviceAsync(device))
            {
                await streamProfileClientWrapper.RemoveStreamProfilesAsync(device, profilesToRemove.Select(p => p.Name).ToList(), ct);
                return;
            }

            try
            {
                await this.streamProfileServiceV1.RemoveStreamProfilesAsync(device, profilesToRemove, ct);
            }
            catch (Axis.Vapix.VapixException ex) when (ex.IsWebExceptionWithHttpStatusNotFound())
            {
                await streamProfileClientWrapper.RemoveStreamProfilesAsync(device, profilesToRemove.Select(p => p.Name).ToList(), ct);
            }
        }

        /// <summary>
        /// Asks the cache for connection info on each call. A non-null Tunnel marks the device as
        /// tunnelled.
        /// </summary>
        private async Task<bool> IsTunnelDeviceAsync(Device device)
        {
            var connectionInfo = await connectionInfoCache.GetAsync(device);
            return connectionInfo.Tunnel != null;
        }
    }
}
