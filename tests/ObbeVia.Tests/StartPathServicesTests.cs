using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Wrappers.Vapix.Maintenance.Private;
using Axis.Vapix.Maintenance;
using Axis.Vapix.Simulation;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Private;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.SecurityMode;
using CameraCompanion.Wrappers.Vapix.StreamProfiles.Private;
using Common.Settings;
using Xunit;
using StreamProfileClient = Axis.Vapix.StreamProfiles.StreamProfileClient;

public class StartPathServicesTests
{
    private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
    {
        public UseHttp() : base(false) => SetSettingsService(new Store());
    }

    private class Store : ISettingsService
    {
        public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;

        public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
    }

    [Fact]
    public async Task OlderInterfaceCreatesReadsByExactNameAndRemoves()
    {
        var cache = new DeviceConnectionInfoCache();
        cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
        var provider = new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null)));
        var service = new StreamProfileServiceV1(new StreamProfileClientWrapper(new StreamProfileClient(), new ToVapixDeviceConverter(provider, null, new UseHttp())));
        var device = new CameraCompanion.Devices.Device("ACCC8E000012", new NetworkCredential("root", "pass"));
        var name = "ACC_V1_" + Guid.NewGuid().ToString("N");
        var profile = new StreamProfile(name, "", "Motion recording", 10, new Resolution(640, 480), "h264", null);

        await service.CreateStreamProfilesAsync(device, false, new[] { profile }, CancellationToken.None);

        // A name the device lacks is left out; a name that is only part of a profile name does not match exactly.
        var read = await service.GetStreamProfilesAsync(device, new[] { name, "missing", "ACC_V1_" }, CancellationToken.None);
        Assert.Equal(new[] { name }, read.Select(p => p.Name));
        Assert.Contains(name, await service.GetAllStreamProfileNamesAsync(device, CancellationToken.None));

        await service.RemoveStreamProfilesAsync(device, read, CancellationToken.None);
        Assert.Null(await service.TryGetStreamProfileAsync(device, name, CancellationToken.None));
    }

    [Fact]
    public async Task CameraConnectivityTellsAcceptedRefusedAndSetupRequired()
    {
        SimulatedDevices.Reset();
        var cache = new DeviceConnectionInfoCache();
        cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
        var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
        var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, new UseHttp());
        var user = new CurrentUserService(null, null, null);
        user.SetCurrentUser(UserAccessLevel.Administrator);
        var service = new ConnectivityService(new HttpConnectivityClientWrapper(converter, new HttpConnectivityClient()), user, null, cache, provider, null, null);
        Task<ConnectivityResult> Check(string password) => service.CheckConnectivityAsync(ProductType.Camera,
            new CameraCompanion.Devices.Device("ACCC8E000012", new NetworkCredential("root", password)), CancellationToken.None);

        Assert.Equal(ConnectivityResult.Ok, await Check("pass"));
        Assert.Equal(ConnectivityResult.InvalidCredentials, await Check("wrong"));

        SimulatedDevices.TryFind("127.0.0.12").Users.Clear();
        await Assert.ThrowsAsync<Axis.Vapix.UserSetupRequiredException>(() => Check("pass"));
        SimulatedDevices.Reset();
    }
}
