using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using Axis.Vapix.Ptz;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Ptz;
using CameraCompanion.LiveView.Joystick;
using CameraCompanion.LiveView.Joystick.JoystickDevice;
using CameraCompanion.LiveView.Joystick.Private;
using CameraCompanion.LiveView.MechanicalPtz;
using Xunit;

public partial class LiveViewTests
{
    private class TestJoystick : IJoystick
    {
        public event EventHandler<JoystickMoveEventArgs> JoystickMove;
        public event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;
        public void StartMonitoring() { }
        public void StopMonitoring() { }
        public void Move(int x, int y, int z) => JoystickMove?.Invoke(this, new JoystickMoveEventArgs(x, y, z));
        public void Press(int button) => JoystickButtonDown?.Invoke(this, new JoystickButtonDownEventArgs(button));
    }

    private class PanTiltZoom : IPtzCapabilitiesCache
    {
        public Task<PtzCapabilities> GetPtzCapabilitiesAsync(CameraId cameraId) => Task.FromResult(new PtzCapabilities(true, true, false));
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(5)) await Task.Delay(20);
        Assert.True(condition());
    }

    [Fact]
    public async Task JoystickMovesAndPresetButtonsDriveTheSelectedCamera()
    {
        var camera = SimulatedDevices.TryFindBySerialNumber(Serial);
        await Ptz().MoveAsync(Device(), PtzDirection.Home);
        var joystick = new TestJoystick();
        var service = new CameraJoystickService(joystick, new CameraPtzMoveSender(Ptz(), new PanTiltZoom()), new CameraPtzPresetSender(Ptz()));
        var passedOn = new List<int>();
        service.JoystickButtonDown += (sender, e) => passedOn.Add(e.ButtonIndex);
        var gate = new Camera(CameraId.NewId(), "Gate", Serial, new NetworkCredential("root", "secret"), 0);
        service.SetCamera(gate);

        // Raw axes are divided by 10; buttons below 4 are presets (index 0 is the camera's preset Gate at pan 45).
        joystick.Move(-305, 57, 0);
        joystick.Press(0);
        joystick.Press(5);
        await WaitUntil(() => camera.GetParameter("PTZ.Move.S0.PanSpeed") == "-30" && camera.GetParameter("PTZ.Position.S0.Pan") == "45");
        Assert.Equal("5", camera.GetParameter("PTZ.Move.S0.TiltSpeed"));
        Assert.Equal(new[] { 5 }, passedOn);

        // Leaving the camera stops it; coming back with the same movement moves it again.
        service.SetCamera(null);
        await WaitUntil(() => camera.GetParameter("PTZ.Move.S0.PanSpeed") == "0");
        service.SetCamera(gate);
        joystick.Move(-305, 57, 0);
        await WaitUntil(() => camera.GetParameter("PTZ.Move.S0.PanSpeed") == "-30");

        // Leaving the camera stops its movement.
        service.Dispose();
        await WaitUntil(() => camera.GetParameter("PTZ.Move.S0.PanSpeed") == "0");
    }
}
