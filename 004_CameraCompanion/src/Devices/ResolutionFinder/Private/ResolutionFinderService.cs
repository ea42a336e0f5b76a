/*
 * Looks up a device's privacy mask resolution text through the resolution finder client, after
 * converting the device to the client's device type.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.ResolutionFinder;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.ResolutionFinder.Private
{
    internal class ResolutionFinderService : IResolutionFinderService
    {
        private readonly IResolutionFinderClient resolutionFinderClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public ResolutionFinderService(IResolutionFinderClient resolutionFinderClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.resolutionFinderClient = resolutionFinderClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<string> TryGetPrivacyMaskResolutionAsync(Device device, CancellationToken ct)
        {
            // A null device throws here, before any conversion or device call.
            Parameter.RequiresNotNull(device, nameof(device));
            // The conversion sits outside the try, so its failures propagate to the caller; only
            // the client call below is guarded.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            try
            {
                Log.Debug($"Retrieving privacy mask resolution for {device}.");
                return await resolutionFinderClient.GetPrivacyMaskResolutionAsync(vapixDevice, ct);
            }
            catch (VapixException exception)
            {
                Log.Info($"Failed to retrieve privacy mask resolution for {device}. {exception}.");
            }

            // Reached only when the client throws VapixException; callers get null and must treat
            // it as no result.
            return null;
        }
    }
}
