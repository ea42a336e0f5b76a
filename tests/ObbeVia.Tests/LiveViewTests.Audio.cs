using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Xunit;

public partial class LiveViewTests
{
    [Fact]
    public async Task InstalledCamerasGetAacAudioTurnedOffAndTheFullestDuplexMode()
    {
        SimulatedDevices.Reset();
        var param = new ParamClientWrapper(new ParamClient(), Converter("ACCC8E000012", "127.0.0.12"));
        var camera = new InstallCamera("Yard", new NetworkCredential("root", "pass"), 0, false, false, 1, "ACCC8E000012", null, default, "P3245-LVE", "11.0.89", null, ProductType.Camera);

        await new AudioInstallation(param).InstallAudioAsync(new[] { camera });

        var device = SimulatedDevices.TryFindBySerialNumber("ACCC8E000012");
        Assert.Equal(("aac", "no", "full"), (device.GetParameter("AudioSource.A0.AudioEncoding"), device.GetParameter("Audio.A0.Enabled"), device.GetParameter("Audio.DuplexMode")));
    }
}
