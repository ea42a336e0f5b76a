using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming;
using Axis.MediaStreaming.DataStreaming;
using Axis.Vapix.Simulation;
using CameraCompanion.Common.Net.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.Streaming.Private;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Private;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.StreamProfiles.Private;
using Common.Net;
using Xunit;
using StreamProfileClient = Axis.Vapix.StreamProfiles.StreamProfileClient;

public partial class LiveViewTests
{
    /// <summary>The video element's end of the loopback connection: the frames the live thread writes to it.</summary>
    internal class Channel : IExtendedDataChannel
    {
        private readonly List<byte> bytes = new List<byte>();

        public IEnumerable<(MajorFormat Format, DateTime Time, int Length)> Frames()
        {
            var data = bytes.ToArray();
            for (var at = 0; at + 13 <= data.Length; at += 13 + BitConverter.ToInt32(data, at + 9))
            {
                yield return ((MajorFormat)data[at], new DateTime(BitConverter.ToInt64(data, at + 1)), BitConverter.ToInt32(data, at + 9));
            }
        }

        public void Write(byte[] buffer, int offset, int count, CancellationToken ct) => bytes.AddRange(buffer.Skip(offset).Take(count));
        public Task WriteAsync(IEnumerable<byte> data, CancellationToken ct) => throw new NotSupportedException();
        public Task<IEnumerable<byte>> ReadAsync(int numberBytes, CancellationToken ct) => throw new NotSupportedException();
        public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct = default) => throw new NotSupportedException();
        public int Read(byte[] buffer, int offset, int count, CancellationToken ct) => throw new NotSupportedException();
        public void Dispose() { }
    }

    [Fact]
    public async Task LiveStreamFramesFollowTheCamerasStreamProfileAndRefusedCredentialsEndIt()
    {
        // A 1280x720 profile at 15 fps on the simulated P3245-LVE (127.0.0.12), whose largest resolution is 2592x1944.
        SimulatedDevices.Reset();
        var device = new CameraCompanion.Devices.Device("ACCC8E000012", new NetworkCredential("root", "pass"));
        var profile = new StreamProfile("ACC_Live", "", "live", 15, new Resolution(1280, 720), "h264", null);
        await new StreamProfileServiceV2(new StreamProfileClientWrapper(new StreamProfileClient(), Converter("ACCC8E000012", "127.0.0.12")))
            .CreateStreamProfilesAsync(device, new[] { profile }, CancellationToken.None);
        var connections = new DeviceConnectionInfoCache();
        connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
        var connectionInfo = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
        var threads = new FilterThreadProvider(Setting(new MediaStreamingConfigurationSetting()), () => new RtspUrlBuilder(connections, connectionInfo, new TunnelAddressHandler(), null),
            new UserAgentConfiguration(new ProductVersion()), connectionInfo, () => new AudioDiscarder(new AxisMediaTypeService()), new TunnelAddressHandler(), new HttpsCertificateValidationService(null, null));
        Task<IFilterThread> Live(string password, Channel channel) => threads.CreateLiveThreadAsync(new LiveConnectionPoint(new MediaServerInformation(device.SerialNumber,
            new NetworkCredential("root", password), 0), Guid.NewGuid(), v => { }, r => { }, new LiveMediaConfiguration(profile, audioDisabled: true)), channel);

        var live = new Channel();
        using (var stop = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
        {
            var runner = new FilterChainRunner(await Live("pass", live));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => runner.ExecuteAsync(stop.Token));
        }

        var video = live.Frames().Where(f => f.Format == MajorFormat.Video).ToList();
        Assert.True(video.Count > 2);
        Assert.All(video, f => Assert.Equal(1280 * 720 / 20, f.Length));
        Assert.Equal(TimeSpan.FromSeconds(1.0 / 15), video[2].Time - video[1].Time);

        await Assert.ThrowsAsync<UnauthorizedMediaAccessException>(async () => await new FilterChainRunner(await Live("wrong", new Channel())).ExecuteAsync(CancellationToken.None));
    }
}
