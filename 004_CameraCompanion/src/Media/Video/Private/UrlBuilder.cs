/*
 * Builds the axacsstream URIs that the video element opens, pointing them at the connection
 * endpoint supplied by the streaming session service. Live and playback URLs differ only in the
 * mode value and the extra position parameter.
 */
namespace CameraCompanion.Media.Video.Private
{
	using System.Globalization;
	using System;

	using CameraCompanion.Media.StreamingSessions;

	using Axis.Core.Logging;

	/// <summary>
	/// Creates the URL and the strings used by the AVE
	/// </summary>
	internal class UrlBuilder : IUrlBuilder
	{
		private const string LiveUrlFormat = "axacsstream://{0}:{1}/?mode=liveview&connections={2}";
		/// <summary>
		/// The position is written as TimeSpan ticks of 100 ns each; for example, a position of one
		/// second becomes position=10000000.
		/// </summary>
		private const string PlaybackUrlFormat = "axacsstream://{0}:{1}/?mode=playback&connections={2}&position={3}";

		private readonly IStreamingSessionService streamingSessionService;

		/// <summary>
		/// Initializes a new instance of the <see cref="UrlBuilder" /> class.
		/// </summary>
		public UrlBuilder(IStreamingSessionService streamingSessionService)
		{
			this.streamingSessionService = streamingSessionService;
		}

		/// <inheritdoc />
		public Uri CreateLiveUrl(Guid identifier)
		{
			// The endpoint is fetched on every call, so each URL uses the endpoint the service
			// reports at that moment.
			var endpoint = this.streamingSessionService.GetConnectionEndPoint();
			// Formatting with the invariant culture keeps the numbers free of culture-specific
			// characters. The Guid is written in its default hyphenated form as the connections
			// value.
			var liveUrl = string.Format(CultureInfo.InvariantCulture, LiveUrlFormat, endpoint.Address, endpoint.Port, identifier);
			Log.Debug("Created local live URL: {0}", liveUrl);

			return new Uri(liveUrl);
		}

		/// <inheritdoc />
		public Uri CreatePlaybackUrl(Guid identifier, TimeSpan position)
		{
			var endpoint = this.streamingSessionService.GetConnectionEndPoint();
			var playbackUrl = string.Format(CultureInfo.InvariantCulture, PlaybackUrlFormat, endpoint.Address, endpoint.Port, identifier, position.Ticks);
			Log.Debug("Created local playback URL: {0}", playbackUrl);

			return new Uri(playbackUrl);
		}
	}
}
