using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Axis.RemoteAccess.Connection;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Media.Video.Private;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using Xunit;

public partial class LiveViewTests
{
    [Fact]
    public async Task HighQualityOfARemoteCameraOverTheRelayTimesOutAndALocalOneNever()
    {
        var connections = new DeviceConnectionInfoCache();
        var policies = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);
        connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000031", "accc8e000031.remote", policies));
        connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000011", "127.0.0.11", policies));
        var domain = new RemoteAccessTopLevelDomainNameSetting();
        domain.SetSettingsService(new Store());
        var timeout = new HighQualityTimeoutSetting();
        timeout.SetSettingsService(new Store());
        timeout.Value = new HighQualityTimeoutSerializable { HighQualityTimeoutSeconds = 0 };
        var service = new TurnVideoTimeoutService(new PeerToPeerStatusService(), new RemoteAccessInformationService(connections, domain), timeout);
        var timedOut = new List<CameraId>();
        service.HighQualityTimeout += (sender, e) => timedOut.Add(e.CameraId);
        var remote = new Camera(CameraId.NewId(), "Remote", "ACCC8E000031", new NetworkCredential("root", "pass"), 0);
        var local = new Camera(CameraId.NewId(), "Local", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);

        await service.StartCountdownAsync(remote);
        await service.StartCountdownAsync(local);
        await WaitUntil(() => timedOut.Count == 1);

        Assert.Equal(new[] { remote.Id }, timedOut);
        Assert.False(service.IsHighQualityAllowed(remote.Id));
        Assert.True(service.IsHighQualityAllowed(local.Id));
    }
}
