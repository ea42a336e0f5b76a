/*
 * Builds RTSP URLs to the axis-media/media.amp path for live view, recorded playback and event
 * metadata, plus a loopback URL for a local client session. Live and playback URLs take their host
 * from the device connection info cache. A live request for a tunneled camera is addressed to the
 * tunnel device, and playback goes to the device that the recorded video provider service returns
 * for the camera. Metadata URLs use the connection info provider instead, with the tunnel address
 * handler substituting an address when it has one.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Common.Net;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Media.Streaming.Private.Vapix;
using CameraCompanion.Recordings.RecordedVideoProvider;

namespace CameraCompanion.Media.Streaming
{
    internal class RtspUrlBuilder : IRtspUrlBuilder
    {
        private const string VideoQueryPartKey = "video";
        private const string AudioQueryPartKey = "audio";
        private const string EventQueryPartKey = "event";

        private const int VideoQueryPartValueOff = 0;
        private const int AudioQueryPartValueOff = 0;
        private const string EventQueryPartValueOn = "on";

        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private readonly ITunnelAddressHandler tunnelAddressHandler;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public RtspUrlBuilder(IDeviceConnectionInfoCache deviceConnectionInfoCache, IConnectionInfoProvider connectionInfoProvider, ITunnelAddressHandler tunnelAddressHandler, IRecordedVideoProviderService recordedVideoProviderService)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.connectionInfoProvider = connectionInfoProvider;
            this.tunnelAddressHandler = tunnelAddressHandler;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }

        public async Task<Uri> CreateLiveUrlAsync(string cameraSerialNumber, uint videoSourceIndex, ILiveMediaConfiguration liveMediaConfiguration)
        {
            Parameter.RequiresNotNull(liveMediaConfiguration);

            // A camera counts as tunneled when its cached connection info names a tunnel. That
            // flag drops the camera index and makes the configuration send its tunnel-style
            // parameters.
            var isTunnelBroadcastDevice = (await deviceConnectionInfoCache.GetAsync(cameraSerialNumber)).Tunnel != null;

            var queryParts = new UrlQueryParts();
            if (!isTunnelBroadcastDevice)
            {
                // The camera query value is one-based, so index 0 becomes camera=1; checked makes
                // uint.MaxValue throw OverflowException instead of wrapping to 0.
                queryParts.Add("camera", checked(videoSourceIndex + 1));
            }
            queryParts.Add("device", cameraSerialNumber);

            AddVideoParameters(queryParts, liveMediaConfiguration, isTunnelBroadcastDevice);

            // The camera's connection info is fetched again here. When it names a tunnel, the
            // tunnel's own serial number is looked up, so the URL carries the tunnel device's
            // address and HTTP port.
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(cameraSerialNumber);
            if (deviceConnectionInfo.Tunnel != null)
            {
                deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(deviceConnectionInfo.Tunnel.SerialNumber);
            }

            return GetAxisMediaUrl(deviceConnectionInfo.Address, deviceConnectionInfo.SecurityModeInfo.HttpPort, queryParts.ToString());
        }

        public async Task<Uri> CreatePlaybackUrlAsync(string cameraSerialNumber, string recordingIdentifier, bool pull = false)
        {
            Parameter.RequiresNotNull(recordingIdentifier);

            var queryParts = new UrlQueryParts();
            queryParts.Add("recordingid", recordingIdentifier);
            queryParts.Add("device", cameraSerialNumber);
            if (pull)
            {
                queryParts.Add("pull", "1");
            }

            // The host comes from the serial number returned for the camera, which may differ from
            // cameraSerialNumber; the device query value stays the camera's own serial number.
            var recordingProviderConnectionSerialNumber = recordedVideoProviderService.Get(cameraSerialNumber);
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(recordingProviderConnectionSerialNumber);
        
            return GetAxisMediaUrl(deviceConnectionInfo.Address, deviceConnectionInfo.SecurityModeInfo.HttpPort, queryParts.ToString());
        }

        public async Task<Uri> CreateMetadataUrlAsync(string serialNumber)
        {
            var queryParts = new UrlQueryParts();
            queryParts.Add(VideoQueryPartKey, VideoQueryPartValueOff);
            queryParts.Add(AudioQueryPartKey, AudioQueryPartValueOff);            
            queryParts.Add(EventQueryPartKey, EventQueryPartValueOn);

            // When TryGetAddress returns true, its address replaces the provider's; the port
            // always comes from the provider.
            var connectionInfo = await connectionInfoProvider.CreateAsync(serialNumber);
            return GetAxisMediaUrl(
                    tunnelAddressHandler.TryGetAddress(connectionInfo.Address, out string tunnelAdress)
                        ? tunnelAdress
                        : connectionInfo.Address,
                    connectionInfo.SecurityModeInfo.HttpPort,
                    queryParts.ToString()
                );
        }

        public Uri CreateRtspClientSessionUrl(string query)
        {
            // The query is placed directly after media.amp with no separator added here, so the
            // caller's query supplies any leading question mark.
            return new Uri("rtsp://127.0.0.1/axis-media/media.amp{0}".FormatInvariant(query));
        }

        private static Uri GetAxisMediaUrl(string address, uint httpPort, string queryString)
        {
            // The port written into the RTSP URL is the device's HTTP port from its security mode
            // info.
            return new Uri(string.Format(CultureInfo.InvariantCulture, "rtsp://{0}:{1}/axis-media/media.amp?{2}", address, httpPort, queryString));
        }

        private static void AddVideoParameters(UrlQueryParts queryParts, ILiveMediaConfiguration liveMediaConfiguration, bool isTunnelDevice)
        {
            foreach (var urlStreamParameter in liveMediaConfiguration.GetUrlStreamParameters(isTunnelDevice))
            {
                queryParts.Add(urlStreamParameter.Key, urlStreamParameter.Value);
            }
        }
    }
}
