using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.LiveView.Private.TwoWayAudio
{
    /// <summary>
    /// A device takes audio in when its audio duplex mode is full, half or post ("get" only sends
    /// its own microphone). Answers are kept per serial number; a failed lookup is not kept, so it
    /// is asked again next time.
    /// </summary>
    [SingleInstance]
    internal class IsAudioTransmissionSupportedCache : IIsAudioTransmissionSupportedCache
    {
        private const string DuplexModeParameter = "Audio.DuplexMode";
        private static readonly string[] TransmittingDuplexModes = { "full", "half", "post" };

        private readonly ICameraService cameraService;
        private readonly IParamClientWrapper paramClient;
        private readonly ConcurrentDictionary<string, bool> cache = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public IsAudioTransmissionSupportedCache(ICameraService cameraService, IParamClientWrapper paramClient)
        {
            this.cameraService = cameraService;
            this.paramClient = paramClient;
        }

        public async Task<bool> IsAudioTransmissionSupportedAsync(string serialNumber)
        {
            if (this.cache.TryGetValue(serialNumber, out var isSupported))
            {
                return isSupported;
            }

            var camera = this.cameraService.Cameras.FirstOrDefault(c => string.Equals(c.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase));
            if (camera == null)
            {
                return false;
            }

            try
            {
                var parameters = await this.paramClient.GetParametersAsync(camera.Device, UserGroup.Viewer, new[] { DuplexModeParameter }, CancellationToken.None).ConfigureAwait(false);
                isSupported = TransmittingDuplexModes.Contains(parameters[DuplexModeParameter]);
            }
            catch (VapixException e)
            {
                Log.Warn($"Could not tell whether {camera} takes audio: {e.Message}");
                return false;
            }

            this.cache[serialNumber] = isSupported;
            return isSupported;
        }
    }
}
