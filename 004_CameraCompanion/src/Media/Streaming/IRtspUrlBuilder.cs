using System;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Service responsible for formatting RTSP URIs.
    /// </summary>
    public interface IRtspUrlBuilder
    {
        /// <summary>
        /// Builds a live stream URL for the camera and video source, with parameters from the media
        /// configuration.
        /// </summary>
        Task<Uri> CreateLiveUrlAsync(string cameraSerialNumber, uint videoSourceIndex, ILiveMediaConfiguration liveMediaConfiguration);
        /// <summary>
        /// Builds the URL to play back a recording; pull selects the pull mode of the request.
        /// </summary>
        Task<Uri> CreatePlaybackUrlAsync(string cameraSerialNumber, string recordingIdentifier, bool pull = false);
        /// <summary>
        /// Builds the URL of the metadata stream from the device's serial number.
        /// </summary>
        Task<Uri> CreateMetadataUrlAsync(string serialNumber);

        /// <summary>
        /// Create an RTSP client to receive an RTSP session from an RTSP server.
        /// </summary>
        /// <param name="query">Optional information.</param>
        /// <returns>RTSP session URL to use as a destination.</returns>
        Uri CreateRtspClientSessionUrl(string query);
    }
}
