using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraSnapshot.Private;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.StreamProfiles.Resolutions.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Image.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Settings;
using Xunit;
using ImageClient = Axis.Vapix.Image.ImageClient;

public class CamerasTests
{
    private class Store : ISettingsService
    {
        private readonly Dictionary<object, object> values = new Dictionary<object, object>();

        public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

        public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
    }

    private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
    {
        public UseHttp() : base(false) => SetSettingsService(new Store());
    }

    private static CameraSnapshotService Snapshots()
    {
        var cache = new DeviceConnectionInfoCache();
        cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000011", "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
        var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, new UseHttp());
        var resolutions = new ResolutionsService(new ParamClientWrapper(new ParamClient(), converter), converter);
        return new CameraSnapshotService(new ImageClientWrapper(new ImageClient(), converter), converter, resolutions, null, null);
    }

    private static Camera Camera() => new Camera(CameraId.NewId(), "Entrance", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);

    private static async Task<Size> SizeOf(Task<Stream> snapshot)
    {
        using (var image = Image.FromStream(await snapshot))
        {
            return image.Size;
        }
    }

    [Fact]
    public async Task ConfigurationSheetSnapshotComesInTheNearestLargerResolutionTheCameraOffers()
    {
        SimulatedDevices.Reset();
        Assert.Equal(new Size(640, 360), await SizeOf(Snapshots().GetSnapshotAsync(Camera(), CancellationToken.None, new Resolution(320, 240))));
    }

    [Fact]
    public async Task ResolutionLargerThanAnyOfferedFallsBackToTheLargest()
    {
        Assert.Equal(new Size(1920, 1080), await SizeOf(Snapshots().GetSnapshotAsync(Camera(), CancellationToken.None, new Resolution(4000, 3000))));
    }

    [Fact]
    public async Task HeldSnapshotIsReturnedUntilANewOneIsForced()
    {
        SimulatedDevices.Reset();
        var service = Snapshots();
        var first = await SizeOf(service.GetSnapshotAsync(Camera(), CancellationToken.None));
        SimulatedDevices.TryFind("127.0.0.11").SetParameter("Properties.Image.Resolution", "640x360,1920x1080");

        var held = await SizeOf(service.GetSnapshotAsync(Camera(), CancellationToken.None));
        var forced = await SizeOf(service.GetSnapshotAsync(Camera(), CancellationToken.None, forceSnapshot: true));

        Assert.Equal((new Size(1920, 1080), new Size(1920, 1080), new Size(640, 360)), (first, held, forced));
        SimulatedDevices.Reset();
    }

    [Fact]
    public void OneDateAndTimeCheckboxWritesBothOverlayParameters()
    {
        var setting = new ShowDateAndTimeImageSettings(new BoolImageSetting(true, "Image.I0.Text.DateEnabled", true, "yes", "no"), new BoolImageSetting(true, "Image.I0.Text.ClockEnabled", false, "yes", "no"));
        var written = setting.GetSettingsCollection(true);

        Assert.Equal((false, "yes", "yes"), (setting.Value == true, written["Image.I0.Text.DateEnabled"], written["Image.I0.Text.ClockEnabled"]));
    }

    [Fact]
    public void SourcesOfAMultiSourceCameraWithoutViewAreaNamesGetTheirOwnNumbers()
    {
        var texts = new CameraCompanion.Cameras.AddCameras.Items.Private.CameraItemTextService();

        Assert.Equal(new[] { "ACCC8E000011 (1)", "ACCC8E000011 (2)" }, new[] { 0u, 1u }.Select(i => texts.GetNameText(null, null, i, 2, "ACCC8E000011")));
    }
}
