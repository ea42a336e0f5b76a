using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming;
using Axis.MediaStreaming.Protocols.Http;
using Axis.MediaStreaming.RtspClient;
using Axis.MediaStreaming.RtspClient.HttpConnection;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.Streaming.Private;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamingSessions.Private;
using CameraCompanion.Metadata.DoorEvent;
using CameraCompanion.Metadata.DoorEvent.Private;
using CameraCompanion.Metadata.Private;
using CameraCompanion.Metadata.RecordingEvent;
using CameraCompanion.Metadata.RecordingEvent.Private;
using CameraCompanion.Metadata.StorageDisruptionEvent;
using CameraCompanion.Metadata.StorageDisruptionEvent.Private;
using CameraCompanion.Metadata.SystemReady.Private;
using CameraCompanion.Metadata.VirtualInputStateNotification;
using CameraCompanion.Metadata.VirtualInputStateNotification.Private;
using Xunit;
using TargetWriter = CameraCompanion.Media.Streaming.Private.TargetWriter;

public class MediaTests
{
    /// <summary>A session with the simulated P3245-LVE.</summary>
    private static HttpRtspClientConfiguration Configuration(string query) =>
        new HttpRtspClientConfiguration(
            new RtspClientSessionParameters(new Uri("rtsp://127.0.0.1/axis-media/media.amp?" + query), "tests"),
            new HttpConnectionConfiguration(new Uri("http://127.0.0.12:80/axis-media/media.amp"), new System.Net.NetworkCredential("root", "pass"), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5), "tests"),
            ClockDriftSettings.Inactive, 2500, null);

    [Fact]
    public async Task LiveFramesReachTheLoopbackClient()
    {
        var identifier = Guid.NewGuid();
        var stop = new CancellationTokenSource();
        var served = new TaskCompletionSource<Task>();
        DataRate dataRate = null;
        var videoInfoSeen = false;

        // The session service's path: accept, parse the request, answer 200, run the live chain to the socket.
        using (var server = new ServerSocket(socket => served.SetResult(Task.Run(async () =>
        {
            using (var channel = new TcpDataChannelProvider().GetTcpDataChannel(socket))
            {
                var request = await new StreamingRequestParser().ParseAsync(channel.ReadAsync, CancellationToken.None);
                Assert.Equal(identifier, request.Identifier);
                var thread = new ByteFilterThread(ThreadPriority.Normal, 8192);
                var targetWriter = new TargetWriter();
                var videoInfo = new VideoInfoReceiver
                {
                    Output = new EndOfStreamFrameWriter
                    {
                        Output = new MediaFrameStreamWriter { Output = new TargetWriteFilter((b, o, c) => targetWriter.Write(channel, thread, b, o, c)) }
                    }
                };
                videoInfo.VideoInfoReceived += (s, e) => videoInfoSeen = e.VideoInfo.TransformMetadataToVideo.Elements.Length == 9;
                var rateFilter = new DataRateFilter(new DataRateCalculator(), r => dataRate = r) { Output = videoInfo };
                HttpRtspClientInitializer.InitializeHttpRtspClient(thread, rateFilter, Configuration("fps=50&resolution=64x48"));
                await channel.WriteAsync(new HttpResponse(200, "OK").ToByteArray(), CancellationToken.None);
                await new FilterChainRunner(thread).ExecuteAsync(stop.Token);
            }
        }))))
        {
            server.Start();
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(server.GetLocalEndPoint().Address, server.GetLocalEndPoint().Port);
                var stream = client.GetStream();
                var request = Encoding.ASCII.GetBytes($"GET /?mode=liveview&connections={identifier} HTTP/1.0\r\n\r\n");
                await stream.WriteAsync(request, 0, request.Length);

                Assert.Equal("HTTP/1.0 200 OK\r\n\r\n", Encoding.ASCII.GetString(ReadExactly(stream, 19)));
                Assert.Equal(MajorFormat.MediaType, ReadFrameFormat(stream));
                Assert.Equal(MajorFormat.VideoInfo, ReadFrameFormat(stream));
                Assert.Equal(MajorFormat.Video, ReadFrameFormat(stream));
                Assert.Equal(MajorFormat.Video, ReadFrameFormat(stream));

                stop.Cancel();
                await Assert.ThrowsAsync<OperationCanceledException>(async () => await await served.Task);
                Assert.Equal(MajorFormat.Generic, ReadFrameFormat(stream, skipTo: MajorFormat.Generic));
            }
        }

        Assert.True(videoInfoSeen);
        Assert.True(dataRate.BytesPerSecond > 0);
    }

    [Fact]
    public void PlaybackRequestsCarryTheirPositionAndBadRequestsAreRejected()
    {
        var parser = new StreamingRequestParser();
        var identifier = Guid.NewGuid();

        var playback = parser.Parse(new HttpRequest("GET", $"/?mode=playback&connections={identifier}&position=15000000", null));
        Assert.Equal(TimeSpan.FromSeconds(1.5), playback.Position);

        Assert.Throws<StreamingRequestException>(() => parser.Parse(new HttpRequest("GET", $"/?mode=playback&connections={identifier}", null)));
        Assert.Throws<StreamingRequestException>(() => parser.Parse(new HttpRequest("GET", "/?mode=liveview&connections=nope", null)));
        var garbage = new Queue<byte>(Encoding.ASCII.GetBytes("HELLO\r\n\r\n"));
        Assert.ThrowsAsync<StreamingRequestException>(() => parser.ParseAsync((n, ct) => Task.FromResult<IEnumerable<byte>>(new[] { garbage.Dequeue() }), CancellationToken.None)).Wait();
    }

    [Fact]
    public void MetadataEventsReachTheirHandlers()
    {
        var recording = new RecordingEventMediator();
        var storage = new StorageDisruptionMediator();
        var virtualInput = new VirtualInputMediator();
        var door = new DoorEventMediator();
        var receiver = new MetadataReceiver("ACCC8E000001", new MetadataEventParser(), new IMetaDataEventProcessor[]
        {
            new RecordingEventProcessor(recording), new StorageDisruptionEventProcessor(storage),
            new VirtualInputEventProcessor(virtualInput), new DoorEventProcessor(door)
        });
        var seen = new List<object>();
        using (((IRecordingEventNotifier)recording).ContinuousRecordingStateChanged.Subscribe(e => seen.Add(e.RecordingState)))
        using (((IStorageDisruptionChangedNotifier)storage).StorageDisruptionEventChanged.Subscribe(e => seen.Add(e.StorageState)))
        using (((IVirtualInputStateChangedNotifier)virtualInput).VirtualInputChanged.Subscribe(e => seen.Add(e.VirtualPort)))
        using (((IDoorEventStateChangedNotifier)door).DoorEventChanged.Subscribe(e => seen.Add(e.State)))
        {
            // The metadata stream of the simulated camera at this address, as FilterThreadCreator sets it up.
            var thread = new ByteFilterThread(ThreadPriority.AboveNormal, 8192);
            HttpRtspClientInitializer.InitializeHttpRtspClient(thread, receiver, Configuration("video=0&audio=0&event=on"));
            var stopped = new ManualResetEventSlim();
            thread.Stopped += (s, e) => stopped.Set();
            var started = new ManualResetEventSlim();
            thread.Started += (s, e) => started.Set();
            thread.Start();
            started.Wait(5000);
            SpinWait.SpinUntil(() => SimulatedMetadataEvents.Publish("127.0.0.12", Event("tnsaxis:Storage/Recording", "", "recording", "1")) == 1, 5000);
            SimulatedMetadataEvents.Publish("127.0.0.12", Event("tnsaxis:Storage/Disruption", "disk_id=SD_DISK", "disruption", "1"));
            SimulatedMetadataEvents.Publish("127.0.0.12", Event("tns1:Device/tnsaxis:IO/VirtualInput", "port=3", "active", "1"));
            SimulatedMetadataEvents.Publish("127.0.0.12", Event("tns1:Device/Trigger/Relay", "RelayToken=1", "LogicalState", "inactive"));
            SpinWait.SpinUntil(() => seen.Count == 4, 5000);
            thread.Interrupt();
            Assert.True(stopped.Wait(5000));
        }

        Assert.Equal(new object[] { RecordingState.Active, StorageState.Disruption, 3u, PortState.Inactive }, seen);
    }

    [Fact]
    public void MetadataFrameHoldingTwoMessagesOfOneTopicPassesOnTheLastState()
    {
        var recording = new RecordingEventMediator();
        var receiver = new MetadataReceiver("ACCC8E000001", new MetadataEventParser(), new IMetaDataEventProcessor[] { new RecordingEventProcessor(recording) });
        var second = Event("tnsaxis:Storage/Recording", "", "recording", "1");
        var message = second.Substring(second.IndexOf("<wsnt:NotificationMessage>"), second.IndexOf("</tt:Event>") - second.IndexOf("<wsnt:NotificationMessage>"));
        var frame = Event("tnsaxis:Storage/Recording", "", "recording", "0").Replace("</tt:Event>", message + "</tt:Event>");

        var seen = new List<object>();
        using (((IRecordingEventNotifier)recording).ContinuousRecordingStateChanged.Subscribe(e => seen.Add(e.RecordingState)))
        {
            receiver.Write(new MediaFrame(MajorFormat.Metadata, DateTime.UtcNow, Encoding.UTF8.GetBytes(frame)));
        }

        Assert.Equal(new object[] { RecordingState.Active }, seen);
    }

    [Fact]
    public void FrameRateLimitDropsVideoFramesOnly()
    {
        var passed = new List<MajorFormat>();
        var sink = new CollectingFilter(passed);
        var filter = new LimitFrameRateFilter(new MediaFrameRateLimiter(0.03, 0.3), 10) { Output = sink };
        filter.Start();
        var start = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        for (var i = 0; i < 30; i++)
        {
            filter.Write(new MediaFrame(MajorFormat.Video, start.AddSeconds(i / 30.0), new byte[1]));
            filter.Write(new MediaFrame(MajorFormat.Audio, start.AddSeconds(i / 30.0), new byte[1]));
        }

        Assert.Equal(10, passed.FindAll(f => f == MajorFormat.Video).Count);
        Assert.Equal(30, passed.FindAll(f => f == MajorFormat.Audio).Count);
    }

    [Fact]
    public void LiveStreamParametersComeFromTheStreamProfile()
    {
        var profile = new StreamProfile("ACC_High", "1", "high", 15, new Resolution(1280, 720), "h264", new ZipStreamSettings(10, "fixed", 32, "fixed", "drop"));
        var thumbnail = new LiveMediaConfiguration(profile, audioDisabled: true).GetUrlStreamParameters(false);

        // Live view asks the camera for its own stream profile by name, whether tunnelled or not.
        Assert.Equal(new Dictionary<string, string> { ["audio"] = "0", ["streamprofile"] = "ACC_High" }, thumbnail);
        Assert.Equal(new Dictionary<string, string> { ["streamprofile"] = "ACC_High" }, new LiveMediaConfiguration(profile).GetUrlStreamParameters(true));
    }

    [Fact]
    public void SystemReadyEventIsReplayedUntilTheMetadataConnectionDrops()
    {
        var state = new MetadataServiceStateMediator();
        var mediator = new SystemReadyMediator(state);
        var receiver = new MetadataReceiver("ACCC8E000002", new MetadataEventParser(), new IMetaDataEventProcessor[] { new SystemReadyEventProcessor(mediator) });
        receiver.Start();
        receiver.Write(new MediaFrame(MajorFormat.Metadata, DateTime.UtcNow, Encoding.UTF8.GetBytes(Event("tns1:Device/tnsaxis:Status/SystemReady", "", "ready", "1"))));

        var seen = new List<bool>();
        using (mediator.SystemReadyChangedNotification.Subscribe(n => seen.Add(n.IsReady)))
        {
            state.NotifyStateChanged("ACCC8E000002", false);
        }

        Assert.Equal(new[] { true, false }, seen);
    }

    private static string Event(string topic, string source, string dataName, string dataValue)
    {
        var sourceItem = source.Length == 0 ? "" : $"<tt:SimpleItem Name=\"{source.Split('=')[0]}\" Value=\"{source.Split('=')[1]}\"/>";
        return "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\"><tt:Event><wsnt:NotificationMessage>" +
               $"<wsnt:Topic>{topic}</wsnt:Topic><wsnt:Message><tt:Message UtcTime=\"2026-01-01T10:00:00.000Z\" PropertyOperation=\"Changed\">" +
               $"<tt:Source>{sourceItem}</tt:Source><tt:Key></tt:Key><tt:Data><tt:SimpleItem Name=\"{dataName}\" Value=\"{dataValue}\"/></tt:Data>" +
               "</tt:Message></wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>";
    }

    private static MajorFormat ReadFrameFormat(Stream stream, MajorFormat? skipTo = null)
    {
        while (true)
        {
            var header = ReadExactly(stream, 13);
            ReadExactly(stream, BitConverter.ToInt32(header, 9));
            if (skipTo == null || (MajorFormat)header[0] == skipTo)
            {
                return (MajorFormat)header[0];
            }
        }
    }

    private static byte[] ReadExactly(Stream stream, int count)
    {
        var buffer = new byte[count];
        for (var read = 0; read < count;)
        {
            var n = stream.Read(buffer, read, count - read);
            if (n == 0)
            {
                throw new EndOfStreamException();
            }

            read += n;
        }

        return buffer;
    }

    private class CollectingFilter : IWriteFilter<MediaFrame>
    {
        private readonly List<MajorFormat> formats;

        public CollectingFilter(List<MajorFormat> formats) => this.formats = formats;

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public FilterInfo GetFilterInfo() => new FilterInfo("collect");

        public void Write(MediaFrame item) => formats.Add(item.MajorFormat);
    }
}
