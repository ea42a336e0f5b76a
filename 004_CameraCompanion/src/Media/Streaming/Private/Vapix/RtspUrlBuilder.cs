using System;
using System.Collections.Generic;
using System.Globalization;
using Axis.Core.Contracts;
using CameraCompanion.NorraRia;
using CameraCompanion.Devices;
using CameraCompanion.Media.Streaming.Performance;

namespace CameraCompanion.Media.Streaming.Private.Vapix
{
    /// <summary>
    /// Provides a facility for creating live, playback and client session URIs for VAPIX devices.
    /// </summary>
    internal class RtspUrlBuilder : IRtspUrlBuilder
    {
        /// <summary>
        /// Decides whether the camera address is reached through NorraRia, which changes whether
        /// the port appears in generated URLs.
        /// </summary>
        private readonly INorraRiaDeviceAddressService norraRiaDeviceAddressService;

        public RtspUrlBuilder(INorraRiaDeviceAddressService norraRiaDeviceAddressService)
        {
            this.norraRiaDeviceAddressService = norraRiaDeviceAddressService;
        }

        /// <summary>
        /// Creates a live URL for a given camera and configuration.
        /// </summary>
        /// <param name="cameraSerialNumber">The camera's serial number.</param>
        /// <param name="address">The address of the camera.</param>
        /// <param name="httpPort">The camera's HTTP port.</param>
        /// <param name="videoSourceIndex">The camera's video source index</param>
        /// <param name="liveMediaConfiguration">The live media configuration to use</param>
        /// <returns>A URI with the configured parameters.</returns>
        public Uri CreateLiveUrl(string cameraSerialNumber, string address, int httpPort, uint videoSourceIndex, ILiveMediaConfiguration liveMediaConfiguration)
        {
            Parameter.RequiresNotNull(address, nameof(address));
            Parameter.RequiresNotNull(liveMediaConfiguration, nameof(liveMediaConfiguration));

            var queryParts = new UrlQueryParts();
            // The camera query value is one-based, so video source index 0 is sent as camera=1.
            queryParts.Add("camera", videoSourceIndex + 1);
            queryParts.Add("device", cameraSerialNumber);

            // Stream parameters from the configuration are appended after camera and device, in
            // the order the configuration returns them.
            AddVideoParameters(queryParts, liveMediaConfiguration);
            return GetAxisMediaUrl(address, httpPort, queryParts.ToString());
        }

        /// <summary>
        /// Creates a playback URL for a given camera.
        /// </summary>
        /// <param name="address">The address of the camera.</param>
        /// <param name="httpPort">The camera's HTTP port.</param>
        /// <param name="recordingIdentifier">The recording identifier to use.</param>
        /// <param name="pull">Flag if this is a pull stream</param>
        /// <returns>A URI with the parameters to request the playback stream.</returns>
        public Uri CreatePlaybackUrl(string address, int httpPort, string recordingIdentifier, bool pull = false)
        {
            Parameter.RequiresNotNull(address, nameof(address));
            Parameter.RequiresNotNull(recordingIdentifier, nameof(recordingIdentifier));

            var queryParts = new UrlQueryParts();
            queryParts.Add("recordingid", recordingIdentifier);
            if (pull)
            {
                // The pull parameter is added only when requested; otherwise it is omitted rather
                // than sent as 0.
                queryParts.Add("pull", "1");
            }

            return GetAxisMediaUrl(address, httpPort, queryParts.ToString());
        }

        /// <summary>
        /// Creates an RTSP client session URL, intended for internal use.
        /// </summary>
        /// <param name="query">The query string for the client.</param>
        /// <returns>An URL that has been configured.</returns>
        public Uri CreateRtspClientSessionUrl(string query)
        {
            // The query is inserted as given, so the caller must include any leading question
            // mark; the host is always the local loopback address.
            return new Uri($"rtsp://127.0.0.1/axis-media/media.amp{query}");
        }

        /// <summary>
        /// Creates an URL for an Axis media.
        /// </summary>
        /// <param name="address">The camera's IP address.</param>
        /// <param name="httpPort">The camera's HTTP port.</param>
        /// <param name="queryString">The query string.</param>
        /// <returns>A URI with the specified configuration.</returns>
        private Uri GetAxisMediaUrl(string address, int httpPort, string queryString)
        {
            if (!this.norraRiaDeviceAddressService.IsNorraRiaAddress(address))
            {
                return new Uri(string.Format(CultureInfo.InvariantCulture, "rtsp://{0}:{1}/axis-media/media.amp?{2}", address, httpPort, queryString));
            }
            else
            {
                return new Uri(string.Format(CultureInfo.InvariantCulture, "rtsp://{0}/axis-media/media.amp?{1}", address, queryString));
            }
        }

        /// <summary>
        /// Adds video parameters to the query parts.
        /// </summary>
        /// <param name="queryParts">The query parts to add the parameters to.</param>
        /// <param name="liveMediaConfiguration">The live media configuration to use</param>
        private static void AddVideoParameters(UrlQueryParts queryParts, ILiveMediaConfiguration liveMediaConfiguration)
        {
            var streamParameters = liveMediaConfiguration.GetUrlStreamParameters();

            foreach (KeyValuePair<string, string> streamParameter in streamParameters)
            {
                queryParts.Add(streamParameter.Key, streamParameter.Value);
            }
        }
    }
}
