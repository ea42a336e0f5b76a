using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.SecurityMode;
using Xunit;

public class CamerasSettingsTests
{
    private static Camera Camera() => new Camera(CameraId.NewId(), "Entrance", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);

    [Fact]
    public async Task CameraIsReachedAtTheAddressItsConnectionInfoHolds()
    {
        SimulatedDevices.Reset();
        var cache = new ConnectionInfoCache(new DeviceConnectionInfoConverter(null, null, null));
        cache.AddOrUpdate("ACCC8E000011", "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http), null);
        var device = new CameraConverter(new Lazy<IConnectionInfoCache>(() => cache)).ToVapixDevice(Camera());

        var values = await new ParamClient().GetParametersAsync(device, UserGroup.Admin, new[] { "Brand.Brand" }, CancellationToken.None);

        Assert.Equal("127.0.0.11:80", $"{device.Address}:{device.Port}");
        Assert.Equal("Telvonex", values["Brand.Brand"]);
    }

    [Fact]
    public void OlderListenersHearEachAddOnceAndChangesAsChanged()
    {
        var mediator = new DeviceCollectionChangeMediator();
        var service = new CameraChangedService(mediator, mediator);
        var heard = new List<CameraCollectionChangedAction>();
        service.CameraCollectionChanged.Subscribe(n => heard.Add(n.Action));
        var cameras = new[] { Camera() };

        mediator.NotifyAdding(cameras);
        mediator.NotifyAdded(cameras);
        service.Changed(cameras);

        Assert.Equal(new[] { CameraCollectionChangedAction.Added, CameraCollectionChangedAction.Changed }, heard.ToArray());
    }
}
