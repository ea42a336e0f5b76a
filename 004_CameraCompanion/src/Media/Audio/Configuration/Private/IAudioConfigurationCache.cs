/*
 * Stores a CameraAudioStatus for each CameraId; reads are asynchronous, while updates are
 * synchronous.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.Audio.Configuration.Private
{
    internal interface IAudioConfigurationCache
    {
        Task<CameraAudioStatus> GetAudioStatusAsync(CameraId cameraId);
        void UpdateAudioStatus(CameraId cameraId, CameraAudioStatus audioStatus);
    }
}
