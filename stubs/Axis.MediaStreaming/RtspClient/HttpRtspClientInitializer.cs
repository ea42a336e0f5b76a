// Stand-in for the maker's Axis.MediaStreaming library: attaches the RTSP-over-HTTP client to a filter thread.
// The client reaches the simulated device at the connection's address with its credentials and additional headers (no
// such device: a contact error; refused credentials: an unauthorized error; on a recorder's gateway port, the device its
// x-device-id header names, as SimulatedDevices.Reach relays it, and any other refused as 404 Not Found; a live
// device=serial of another device: the device a recorder's gateway relays, which checks the credentials passed on, and
// any other refused, as DESCRIBE's 404 Not Found), then is a
// media source that makes the frames the session URL asks for (video=0, audio=1, videocodec=x, event=on, fps=N,
// resolution=WxH, and a streamprofile=name of the device, whose parameters the URL's own override; the device's largest
// resolution when none is named), or, for recordingid=x, the recording x that the device holds of the camera
// device=serial (SimulatedRecordings: its resolution, within its span and the Range start/stop; one the device does not
// hold is refused, as DESCRIBE's 404 Not Found), or hands on the metadata events of the device (SimulatedMetadataEvents:
// the initial state of what it announces, then its changes).
// Like a real stream, a media stream begins with a MediaType frame naming its media (one ASCII line each, e.g.
// "video/H264", "audio/AAC"); open-ended streams (live, playback), whose chains hand the video info to the view, then
// send a VideoInfo frame; a recording span read to its end (export, frame by frame) carries only the media type and the
// media.
namespace Axis.MediaStreaming.RtspClient
{
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Web;
    using Axis.MediaStreaming.Protocols.Rtsp;
    using Axis.MediaStreaming.RtspClient.HttpConnection;
    using Axis.MediaStreaming.ServerClientConnection;
    using Axis.Vapix;
    using Axis.Vapix.Recordings;
    using Axis.Vapix.Simulation;

    public static class HttpRtspClientInitializer
    {
        public static void InitializeHttpRtspClient(ByteFilterThread filterThread, IWriteFilter<MediaFrame> output, HttpRtspClientConfiguration configuration)
        {
            if (filterThread == null || output == null || configuration == null)
            {
                throw new ArgumentNullException(filterThread == null ? nameof(filterThread) : output == null ? nameof(output) : nameof(configuration));
            }

            var query = HttpUtility.ParseQueryString(configuration.SessionParameters.SessionUrl.Query);
            filterThread.Source = ct =>
            {
                var device = Connect(configuration.HttpConnectionConfiguration, query["recordingid"] == null ? query["device"] : null);
                var recording = query["recordingid"] == null ? null : Recording(device, query["recordingid"], query["device"]);
                output.Start();
                try
                {
                    if (query["event"] == "on")
                    {
                        RunMetadata(device, output, ct);
                    }
                    else
                    {
                        RunMedia(WithStreamProfile(query, device), device, recording, configuration, output, ct);
                    }
                }
                finally
                {
                    output.Stop();
                }
            };
        }

        /// <summary>The device reached, or the one it relays for a live stream of <paramref name="camera"/>; one it does not relay is not found.</summary>
        private static SimulatedDevice Connect(HttpConnectionConfiguration connection, string camera)
        {
            try
            {
                var device = SimulatedDevices.Reach(connection.Uri.Host, connection.Uri.Port, connection.AdditionalHeaders, connection.Uri.Authority, out _);
                var vapixDevice = new VapixDevice(device.Address, device.HttpPort, connection.Credentials);
                if (camera != null && !string.Equals(camera, device.SerialNumber, StringComparison.OrdinalIgnoreCase))
                {
                    var relayed = device.RelayedDevice(camera)
                        ?? throw new MediaException($"{device.Address} answered DESCRIBE with 404 Not Found: it relays no device {camera}.");
                    vapixDevice = new VapixDevice(relayed.Address, relayed.HttpPort, connection.Credentials);
                }

                return SimulatedDevices.Authorize(vapixDevice);
            }
            catch (Axis.Vapix.NoContactException e)
            {
                throw new ContactException($"No contact with {connection.Uri.Authority}.", e);
            }
            catch (VapixProtocolException e) when (e.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                throw new MediaException(e.Message, e);
            }
            catch (VapixException e)
            {
                throw new UnauthorizedMediaAccessException($"{connection.Uri.Authority} refused the media session: {e.Message}");
            }
        }

        /// <summary>The recording of that id the device lists (of the camera named, when one is); any other is not found.</summary>
        private static VapixRecording Recording(SimulatedDevice device, string recordingId, string camera)
        {
            // A recorder keeps a camera's recordings on "<serial>:<source>"; a camera its own.
            var recording = SimulatedRecordings.Of(device).List(DateTime.MinValue, DateTime.MaxValue, device.UtcNow)
                .FirstOrDefault(r => r.RecordingId == recordingId
                                     && (camera == null || string.Equals(camera, r.DiskId.Contains(":") ? r.DiskId.Split(':')[0] : device.SerialNumber, StringComparison.OrdinalIgnoreCase)));
            return recording ?? throw new MediaException($"{device.Address} answered DESCRIBE with 404 Not Found: no recording {recordingId}{(camera == null ? null : " of " + camera)}.");
        }

        /// <summary>The stream profile's parameters under those of the URL; a profile the device lacks is refused.</summary>
        private static NameValueCollection WithStreamProfile(NameValueCollection query, SimulatedDevice device)
        {
            var name = query["streamprofile"];
            if (name == null)
            {
                return query;
            }

            var profile = device.GetParameter($"StreamProfile.{name}.Parameters")
                ?? throw new MediaException($"{device.Address} has no stream profile {name}.");
            var parameters = HttpUtility.ParseQueryString(profile);
            foreach (var key in query.AllKeys.Where(k => k != null))
            {
                parameters[key] = query[key];
            }

            return parameters;
        }

        private static void RunMetadata(SimulatedDevice device, IWriteFilter<MediaFrame> output, CancellationToken ct)
        {
            using (var events = SimulatedMetadataEvents.Subscribe(device))
            {
                while (events.TryTake(out var document, ct))
                {
                    output.Write(new MediaFrame(MajorFormat.Metadata, DateTime.UtcNow, Encoding.ASCII.GetBytes(document)));
                }
            }
        }

        private static void RunMedia(NameValueCollection query, SimulatedDevice device, VapixRecording recording, HttpRtspClientConfiguration configuration, IWriteFilter<MediaFrame> output, CancellationToken ct)
        {
            var hasVideo = query["video"] != "0";
            var hasAudio = query["audio"] == "1";
            var fps = double.TryParse(query["fps"], NumberStyles.Float, CultureInfo.InvariantCulture, out var asked) && asked > 0
                ? asked
                : configuration.DefaultFrameRate;
            var frameSize = FrameSize(recording != null ? $"{recording.VideoInfo.Width}x{recording.VideoInfo.Height}"
                : query["resolution"] ?? device.GetParameter("Properties.Image.Resolution")?.Split(',')[0]);

            var range = configuration.SessionParameters.RangeHeaderValue;
            var rangeHeader = range == null ? null : RangeHeader.Parse(range);
            var time = rangeHeader?.Start ?? configuration.StreamStartTime ?? DateTime.UtcNow;
            if (time == DateTime.MinValue)
            {
                time = DateTime.UtcNow;
            }

            // A recording is played from its start at the earliest and ends where it was stopped.
            var stop = rangeHeader?.Stop;
            if (recording != null)
            {
                time = rangeHeader == null || rangeHeader.Start < recording.StartTime.Value ? recording.StartTime.Value : time;
                stop = recording.StopTime != null && (stop == null || recording.StopTime < stop) ? recording.StopTime : stop;
            }

            // Recordings with an end are delivered as fast as the chain takes them; live streams are paced in real time.
            var isPaced = rangeHeader?.Stop == null;
            var interval = TimeSpan.FromSeconds(1 / fps);

            var mediaTypes = (hasVideo ? "video/" + (query["videocodec"] ?? "h264").ToUpperInvariant() + "\n" : string.Empty)
                             + (hasAudio ? "audio/AAC\n" : string.Empty);
            output.Write(new MediaFrame(MajorFormat.MediaType, time, Encoding.ASCII.GetBytes(mediaTypes)));

            if (hasVideo && isPaced)
            {
                output.Write(new VideoInfo(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }).ToMediaFrame(time));
            }

            for (var n = 0L; !ct.IsCancellationRequested; n++)
            {
                if (stop != null && time >= stop.Value)
                {
                    return;
                }

                if (hasVideo)
                {
                    output.Write(new MediaFrame(MajorFormat.Video, time, new byte[frameSize], n % (long)Math.Max(1, fps) == 0));
                }

                if (hasAudio)
                {
                    output.Write(new MediaFrame(MajorFormat.Audio, time, new byte[160]));
                }

                time += interval;
                if (isPaced && ct.WaitHandle.WaitOne(interval))
                {
                    return;
                }
            }
        }

        /// <summary>A compressed frame is taken as 1/20 of the raw 8-bit picture; 640x480 for a device without images.</summary>
        private static int FrameSize(string resolution)
        {
            var parts = (resolution ?? "640x480").Split('x');
            return parts.Length == 2 && int.TryParse(parts[0], out var width) && int.TryParse(parts[1], out var height)
                ? Math.Max(1, width * height / 20)
                : 640 * 480 / 20;
        }
    }
}
