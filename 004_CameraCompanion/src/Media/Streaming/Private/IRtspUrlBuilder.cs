/*
 * Builds RTSP URIs for live video from a camera, for playback of a recording, and for a client
 * session from a query string.
 */
using System;

namespace CameraCompanion.Media.Streaming.Private
{
	internal interface IRtspUrlBuilder
	{
		Uri CreateLiveUrl(string cameraSerialNumber, string address, int httpPort, uint videoSourceIndex, ILiveMediaConfiguration liveMediaConfiguration);
		Uri CreatePlaybackUrl(string address, int httpPort, string recordingIdentifier, bool pull = false);
		Uri CreateRtspClientSessionUrl(string query);
	}
}
