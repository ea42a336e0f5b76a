using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Parameters;
using AudioParameters = Axis.Vapix.Parameters.Audio;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Media.Audio.Configuration.Private
{
    /// <summary>
    /// Audio of a camera is its video source's audio channel (Audio.A&lt;n&gt;.Enabled), the parameter the
    /// installation sets. A device without audio sources does not support audio; one whose firmware
    /// has no such channel parameter needs newer firmware.
    /// </summary>
    internal class AudioConfigurationService : IAudioConfigurationService
    {
        private const string Yes = "yes";
        private const string No = "no";

        private readonly ICameraService cameraService;
        private readonly IParamClientWrapper paramClientWrapper;

        public AudioConfigurationService(ICameraService cameraService, IParamClientWrapper paramClientWrapper)
        {
            this.cameraService = cameraService;
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task<CameraAudioStatus> GetAudioStatusAsync(CameraId cameraId, CancellationToken ct)
        {
            var camera = GetCamera(cameraId);
            var enabled = AudioParameters.A((int)camera.VideoSourceIndex).Enabled;
            var parameters = await paramClientWrapper.GetParametersAsync(camera.Device, new[] { AudioSource.NbrOfSources, enabled }, ct);

            if (!int.TryParse(parameters[AudioSource.NbrOfSources], out var sources) || sources == 0)
            {
                return CameraAudioStatus.NotSupported;
            }

            if (parameters[enabled] == null)
            {
                return CameraAudioStatus.OldFirmware;
            }

            return parameters[enabled] == Yes ? CameraAudioStatus.Enabled : CameraAudioStatus.Disabled;
        }

        public Task<bool> EnableAudioAsync(CameraId cameraId, CancellationToken ct) => SetAudioAsync(cameraId, Yes, ct);

        public Task<bool> DisableAudioAsync(CameraId cameraId, CancellationToken ct) => SetAudioAsync(cameraId, No, ct);

        private async Task<bool> SetAudioAsync(CameraId cameraId, string value, CancellationToken ct)
        {
            var camera = GetCamera(cameraId);
            await paramClientWrapper.SetParametersAsync(camera.Device,
                new System.Collections.Specialized.NameValueCollection { { AudioParameters.A((int)camera.VideoSourceIndex).Enabled, value } }, ct);
            return await GetAudioStatusAsync(cameraId, ct) == (value == Yes ? CameraAudioStatus.Enabled : CameraAudioStatus.Disabled);
        }

        private Camera GetCamera(CameraId cameraId) =>
            cameraService.TryGetCamera(cameraId) ?? throw new CameraRemovedException();
    }
}
