using System;
using System.Net;
using System.Threading.Tasks;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private.HdmiCaptureMode;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class SitesCaptureModeTests
    {
        [Fact]
        public async Task HdmiInstallation_CameraWithoutAnHdmiCaptureMode_KeepsItsMode()
        {
            SimulatedDevices.Reset();
            var device = SimulatedDevices.TryFindBySerialNumber("ACCC8E000012");
            device.SetParameter("System.CaptureModeSet", "no");
            device.SetParameter("Properties.VideoOutputControl.OutputType", "HDMI");
            device.SetParameter("ImageSource.I0.Sensor.CaptureMode", "1");
            device.ParameterOptions["ImageSource.I0.Sensor.CaptureMode"] = "0:2592x1944 (4:3) 25 fps,1:1920x1080 (16:9) 50 fps";
            try
            {
                var hdmi = new ConfigureHdmiSetting();
                hdmi.SetSettingsService(new Store());
                var converter = Converter();
                var installation = new HdmiCaptureModeInstallation(new ParamClientWrapper(new ParamClient(), converter), null, null, converter, null, null, null, hdmi);

                await installation.SetHdmiCaptureModeIfSupportedAsync(new InstallCamera("Yard", new NetworkCredential("root", "pass"), 0, false, false, 1,
                    "ACCC8E000012", null, TiltOrientation.Desk, "P3245-LVE", "11.0.89", null, ProductType.Camera));

                Assert.Equal(("1", "no", 0), (device.GetParameter("ImageSource.I0.Sensor.CaptureMode"), device.GetParameter("System.CaptureModeSet"), device.RestartCount));
            }
            finally
            {
                device.ParameterOptions.Clear();
                SimulatedDevices.Reset();
            }
        }

        private static ToVapixDeviceConverter Converter()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            return new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, useHttp);
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false)
            {
            }
        }

        private sealed class Store : ISettingsService
        {
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
        }
    }
}
