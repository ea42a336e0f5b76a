namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using Axis.MediaStreaming;
    using Axis.Vapix;
    using Axis.Vapix.Recordings;
    using Axis.Vapix.Simulation;
    using CameraCompanion.Cameras;
    using CameraCompanion.Common.Net.Private;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.CollectionChanges.Private;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.DeviceConnection.Private;
    using CameraCompanion.Media.Streaming;
    using CameraCompanion.Media.Streaming.Private;
    using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding;
    using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private;
    using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow;
    using CameraCompanion.Recordings.RecordedVideoProvider.Private;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.Settings;
    using CameraCompanion.Sites.Private;
    using CameraCompanion.Sites.Private.NorraRia;
    using Common.Net;
    using Common.Settings;
    using Xunit;

    /// <summary>
    /// Frame by frame: a span of the simulated camera's recording read through the program's filter thread provider, decoded
    /// and encoded as JPEG frames. The system's H.264 decoder media object is outside code (Windows only): a small decoder
    /// stands in for it, turning each input frame into a grey YUY2 picture.
    /// </summary>
    public class RecordingsFrameByFrameTests
    {
        private const string Serial = "ACCC8E000011";
        private static readonly Camera Cam = new Camera(CameraId.NewId(), "Door", Serial, new NetworkCredential("root", "pass"), 0);

        [Fact]
        public async Task TheFramesOfARecordingSpanComeAsJpegPicturesInTimeOrder()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var recording = (await new RecordingClient().ListRecordingsAsync(new VapixDevice("127.0.0.11", 80, Cam.Credentials), new SearchOptions(), default)).First();
            var start = recording.StartTime.Value.AddSeconds(10);
            var progress = new List<double>();

            var frames = await Service(new StandInDecoderProvider(), null).GetImagesAsync(
                Cam, recording.RecordingId, start, start.AddSeconds(2), new Axis.Core.Threading.Progress<double>(progress.Add));

            // The recording streams at 30 frames per second; the span's end is not included.
            Assert.InRange(frames.Count, 60, 61);
            Assert.All(frames, f => Assert.InRange(f.StartTime, start, start.AddSeconds(2).AddTicks(-1)));
            Assert.All(frames, f => Assert.Equal(new byte[] { 0xFF, 0xD8 }, f.GetData().Take(2)));
            using (var picture = System.Drawing.Image.FromStream(new System.IO.MemoryStream(frames[0].GetData())))
            {
                Assert.Equal((16, 8), (picture.Width, picture.Height));
            }

            Assert.Equal(frames.Select(f => f.StartTime).OrderBy(t => t), frames.Select(f => f.StartTime));
            Assert.Equal((start, 1.0), (frames[0].StartTime, progress.Last()));
        }

        [Fact]
        public async Task AStreamWithoutAnH264VideoTypeIsNotDecoded()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var recording = (await new RecordingClient().ListRecordingsAsync(new VapixDevice("127.0.0.11", 80, Cam.Credentials), new SearchOptions(), default)).First();
            var error = await Assert.ThrowsAsync<MediaException>(() => Service(new MediaFrameTranscoderProvider(new JpegEncoder()), "video/H265")
                .GetImagesAsync(Cam, recording.RecordingId, recording.StartTime.Value, recording.StartTime.Value.AddMinutes(1)));
            Assert.Contains("No decoder", error.Message);
        }

        private static StreamTranscodeService Service(IMediaFrameTranscoderProvider transcoders, string recordedType)
        {
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var connectionInfo = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            // No site is open, so the camera stores its own video.
            var storage = new RecordedVideoProviderService(new ConnectSiteService(new DefaultSiteName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null), null, new DeviceCollectionChangeMediator(), null);
            var setting = new MediaStreamingConfigurationSetting();
            setting.SetSettingsService(new Store());
            var threads = new FilterThreadProvider(setting, () => new RtspUrlBuilder(connections, connectionInfo, new TunnelAddressHandler(), storage),
                new UserAgentConfiguration(new ProductVersion()), connectionInfo, () => new AudioDiscarder(new AxisMediaTypeService()),
                new TunnelAddressHandler(), new HttpsCertificateValidationService(null, null));
            return new StreamTranscodeService(threads, thread => new FilterChainRunner(thread),
                () => recordedType == null ? new MediaFrameTranscodeFilter(transcoders, new AxisMediaTypeService()) : new TypeReplacer(recordedType, new MediaFrameTranscodeFilter(transcoders, new AxisMediaTypeService())),
                () => new MediaFrameReceiver());
        }

        private class Store : ISettingsService
        {
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
        }

        /// <summary>The simulated recordings are H.264: this names another recorded type in the stream's media type frame.</summary>
        private class TypeReplacer : IMediaFrameTranscodeFilter
        {
            private readonly string videoType;
            private readonly IMediaFrameTranscodeFilter next;

            public TypeReplacer(string videoType, IMediaFrameTranscodeFilter next) => (this.videoType, this.next) = (videoType, next);

            public IWriteFilter<MediaFrame> Output { get => next.Output; set => next.Output = value; }

            public void Start() => next.Start();

            public void Stop() => next.Stop();

            public FilterInfo GetFilterInfo() => next.GetFilterInfo();

            public void Write(MediaFrame item) =>
                next.Write(item.MajorFormat == MajorFormat.MediaType ? new AxisMediaTypeService().CreateMediaTypeFrame(videoType) : item);
        }

        private class StandInDecoderProvider : MediaFrameTranscoderProvider
        {
            public StandInDecoderProvider() : base(new JpegEncoder()) { }

            protected override IMediaObject CreateH264Decoder() => new StandInDecoder();
        }

        /// <summary>Holds the last input frame's time and gives one 16x8 mid-grey YUY2 picture per input frame.</summary>
        private class StandInDecoder : IMediaObject
        {
            private long? pending;

            public int SetInputType(int i, AmMediaType type, DmoSetTypeFlags f) => type.SubType == MediaFrameTranscoder.MediaSubTypeH264 ? 0 : -1;

            public int GetOutputType(int i, int index, AmMediaType type)
            {
                if (index > 0)
                {
                    return unchecked((int)0x80040206);
                }

                (type.MajorType, type.SubType, type.FormatType, type.FormatSize) = (MediaFrameTranscoder.MediaTypeVideo, MediaFrameTranscoder.MediaSubTypeYuy2, MediaFrameTranscoder.FormatVideoInfo, 88);
                type.FormatPointer = Marshal.AllocCoTaskMem(88);
                Marshal.WriteInt32(type.FormatPointer, 52, 16);
                Marshal.WriteInt32(type.FormatPointer, 56, 8);
                return 0;
            }

            public int SetOutputType(int i, AmMediaType type, DmoSetTypeFlags f) => 0;

            public int GetOutputSizeInfo(int i, out int size, out int alignment) => (size = 16 * 8 * 2, alignment = 1).Item1 * 0;

            public int ProcessInput(int i, IMediaBuffer buffer, DmoInputDataBufferFlags flags, long timestamp, long timelength)
            {
                pending = timestamp;
                return 0;
            }

            public int ProcessOutput(DmoProcessOutputFlags flags, int count, DmoOutputDataBuffer[] buffers, out int status)
            {
                status = 0;
                if (pending == null)
                {
                    return 1;
                }

                buffers[0].buffer.GetBufferAndLength(out var picture, out _);
                Marshal.Copy(Enumerable.Repeat((byte)128, 16 * 8 * 2).ToArray(), 0, picture, 16 * 8 * 2);
                buffers[0].buffer.SetLength(16 * 8 * 2);
                (buffers[0].timestamp, buffers[0].status, pending) = (pending.Value, DmoOutputDataBufferFlags.Time, null);
                return 0;
            }

            public int Discontinuity(int i) => 0;

            public int GetStreamCount(out int inputs, out int outputs) => throw new NotSupportedException();
            public int GetInputStreamInfo(int i, out DmoInputStreamInfoFlags f) => throw new NotSupportedException();
            public int GetOutputStreamInfo(int i, out DmoOutputStreamInfoFlags f) => throw new NotSupportedException();
            public int GetInputType(int i, int index, AmMediaType type) => throw new NotSupportedException();
            public int GetInputCurrentType(int i, AmMediaType type) => throw new NotSupportedException();
            public int GetOutputCurrentType(int i, AmMediaType type) => throw new NotSupportedException();
            public int GetInputSizeInfo(int i, out int size, out int lookahead, out int alignment) => throw new NotSupportedException();
            public int GetInputMaxLatency(int i, out long latency) => throw new NotSupportedException();
            public int SetInputMaxLatency(int i, long latency) => throw new NotSupportedException();
            public int Flush() => throw new NotSupportedException();
            public int AllocateStreamingResources() => throw new NotSupportedException();
            public int FreeStreamingResources() => throw new NotSupportedException();
            public int GetInputStatus(int i, out DmoInputStatusFlags f) => throw new NotSupportedException();
            public int Lock(bool acquire) => throw new NotSupportedException();
        }
    }
}
