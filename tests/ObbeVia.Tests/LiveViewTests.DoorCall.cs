using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming;
using Axis.Vapix;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Net.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.Https.Private;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Devices.IOPorts.Private;
using CameraCompanion.LiveView.DoorStation;
using CameraCompanion.LiveView.DoorStation.Private;
using CameraCompanion.LiveView.Private.AudioTransmission;
using CameraCompanion.Media.Audio.Transmit;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.ViewModes.Private;
using CameraCompanion.Metadata.CallStateNotification.Private;
using CameraCompanion.Metadata.DoorEvent.Private;
using CameraCompanion.Metadata.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Vapix.DeviceService;
using CameraCompanion.Settings;
using Common.Net;
using Xunit;

public partial class LiveViewTests
{
    /// <summary>Opens the call window as the view service does (the window is WPF): its view model, loaded.</summary>
    private class CallWindows : IDoorStationWindowService
    {
        public Func<DoorStationWindowViewModel> Window { get; set; }
        public DoorStationWindowViewModel Shown { get; private set; }

        public void ShowDoorStationWindow(string serialNumber)
        {
            Shown = Window();
            Shown.OnLoaded();
        }
    }

    /// <summary>
    /// The device's metadata stream as the metadata service opens it, its events handed to the processors; open once the
    /// returned task completes, until the token is cancelled.
    /// </summary>
    private static async Task<Task> MetadataAsync(DeviceConnectionInfo connection, NetworkCredential credentials, CancellationToken ct, params IMetaDataEventProcessor[] processors)
    {
        var (serial, address) = (connection.SerialNumber, connection.Address);
        var connections = new DeviceConnectionInfoCache();
        connections.AddOrUpdate(connection);
        var connectionInfo = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
        var metadata = new FilterThreadCreator(new UserAgentConfiguration(new ProductVersion()), s => new MetadataReceiver(s, new MetadataEventParser(), processors),
            connectionInfo, new TunnelAddressHandler(), new RtspUrlBuilder(connections, connectionInfo, new TunnelAddressHandler(), null), new HttpsCertificateValidationService(null, null));
        var streaming = new FilterChainRunner(await metadata.CreateFilterThreadAsync(new CameraCompanion.Devices.Device(serial, credentials))).ExecuteAsync(ct);
        await WaitUntil(() => Axis.MediaStreaming.RtspClient.SimulatedMetadataEvents.Publish(address, "<MetadataStream/>") == 1);
        return streaming;
    }

    /// <summary>
    /// The door station's connection info as the program sets it up on install: the policy its HTTPS port answers with (HTTPS
    /// only), and its certificate, trusted by the program's certificate check.
    /// </summary>
    private static async Task<DeviceConnectionInfoCache> InstallAsync(Camera camera)
    {
        var param = new ParamClientWrapper(new ParamClient(), null);
        var mode = await new SecurityModeService(new SecurityModeDeviceClient(param, new VapixDeviceForSecurityModeFactory()), null, null).GetSecurityModeInfoAsync("127.0.0.17", 80, 443, CancellationToken.None);
        var connections = new DeviceConnectionInfoCache();
        connections.AddOrUpdate(new DeviceConnectionInfo(camera.SerialNumber, "127.0.0.17", mode));
        var trusted = new TrustedDeviceCertificateCache();
        await new CertificateConfigurationService(trusted, null, new DeviceCertificateClient(null, new CertificateClient(), new Common.SystemServices.TimeSource()), null, new KeepProposedCertificate())
            .ConfigureCertificateAsync(ProductType.DoorStation, new VapixDevice("127.0.0.17", 80, camera.Credentials), camera.SerialNumber);
        new CameraCompanion.ApplicationStartup.Services.Private.AutoStartPlugins.ServicePointConfigurator(new HttpsCertificateValidationService(trusted, new TrustedGatewayCertificateCache())).Start();
        return connections;
    }

    /// <summary>The door station's I/O ports as the program reads them.</summary>
    private static async Task<IOPortCache> PortsAsync(Camera camera)
    {
        var ports = new IOPortCache(new IOPortParamParser(new PulseTimeValueParser()), null);
        ports.InitializeCachedValue(camera.SerialNumber);
        ports.UpdateCachedValue(camera.SerialNumber, await new ParamClient().GetParametersAsync(new VapixDevice("127.0.0.17", 80, camera.Credentials), UserGroup.Viewer, ports.RequestParameters.ToList(), CancellationToken.None));
        return ports;
    }

    /// <summary>The certificate dialog as the user leaves it: the certificate it proposes, the device's active one, is kept.</summary>
    internal class KeepProposedCertificate : ICertificateSelectorDialogService
    {
        public CertificateData ShowCertificateSelectorDialog(string serialNumber, IEnumerable<CertificateData> certificatesCollection, CertificateData selectedCertificate) => selectedCertificate;
    }

    private class DoorCameras : TalkCameras, ICameraService
    {
        public new CameraCompanion.Devices.Device TryGetDevice(string serialNumber) => Cameras.FirstOrDefault(c => c.SerialNumber == serialNumber)?.Device;
    }

    [Fact]
    public async Task DoorCallRingsAnsweringTalksAndTheUnlockOpensTheSimulatedDoor()
    {
        // The simulated door station (127.0.0.17) reports its call and its door relay on its metadata stream.
        SimulatedDevices.Reset();
        SimulatedHttpResponder.EnsureStarted();
        const string serial = "ACCC8E000017";
        var door = SimulatedDevices.TryFindBySerialNumber(serial);
        var camera = new Camera(CameraId.NewId(), "Front door", serial, new NetworkCredential("root", "pass"), 0);
        var cameras = new DoorCameras { Cameras = new[] { camera } };
        var connections = await InstallAsync(camera);
        var connection = await connections.GetAsync(serial);
        Assert.Equal("https:443", $"{connection.Protocol}:{connection.Port}");
        var ports = await PortsAsync(camera);

        var ringer = new Ringer();
        var calls = new DoorStationCallNotifier();
        var windows = new CallWindows();
        var callStates = new CallStateMediator(windows);
        var runner = new AudioTransmitFilterChainRunner(Setting(new AudioTransmitDigestTimeout()));
        windows.Window = () => new DoorStationWindowViewModel(camera, ringer, calls, callStates, id => null, p => MainVideo(p), new ViewModeAreaIdentityBuilder(),
            new AudioTransmissionProvider(cameras, connections, (info, credentials) => new AudioTransmission(info, credentials, runner)), Setting(new DoorStationVolume()), Setting(new DoorStationMute()));
        var doorEvents = new DoorEventMediator();
        var seen = new List<object>();
        using (callStates.CallStateChanged.Subscribe(n => seen.Add(n.NewCallState)))
        using (doorEvents.DoorEventChanged.Subscribe(n => seen.Add(n.State)))
        using (var stop = new CancellationTokenSource())
        {
            var streaming = await MetadataAsync(connection, camera.Credentials, stop.Token, new CallEventProcessor(callStates), new DoorEventProcessor(doorEvents));

            // A visitor rings: the call window opens ringing, with the door station's video.
            door.Ring();
            await WaitUntil(() => windows.Shown != null);
            var window = windows.Shown;
            Assert.Contains(window, ringer.Ringing);
            Assert.Equal(camera, window.VideoControlViewModel.Camera);

            // Answering talks to the door station, which takes the call.
            window.AnswerCommand.Execute(null);
            await WaitUntil(() => seen.Contains(CallState.OngoingCall));
            Assert.Empty(ringer.Ringing);

            // The unlock (what the window's unlock button runs; its command needs WPF) opens the door for its pulse time.
            var doorControl = new DoorControlService(new DoorStationPortFinder(ports),
                new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new ProductVersion()))), connections, cameras, doorEvents);
            Assert.True(await doorControl.OpenDoorAsync(serial));

            // Closing the window hangs up.
            window.OnUnloaded();
            await WaitUntil(() => seen.Contains(CallState.NoCall));
            stop.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => streaming);
        }

        Assert.Equal(new object[] { CallState.IncomingCall, CallState.OngoingCall, PortState.Active, PortState.Inactive, CallState.NoCall }, seen);
    }

    [Fact]
    public async Task DoorUnlocksAfterTheProgramAndTheDoorStationStartAgain()
    {
        // Installed: the door station's connection info and the thumbprint of its certificate, kept by the program.
        SimulatedDevices.Reset();
        SimulatedHttpResponder.EnsureStarted();
        const string serial = "ACCC8E000017";
        var camera = new Camera(CameraId.NewId(), "Front door", serial, new NetworkCredential("root", "pass"), 0);
        var connections = await InstallAsync(camera);

        // The program and the door station start again, the device from the state its former run left.
        var state = Path.GetTempFileName();
        SimulatedDevices.StateFile = state;
        try
        {
            SimulatedDevices.SaveState();
            SimulatedDevices.Reset();
            var ports = await PortsAsync(camera);
            var doorEvents = new DoorEventMediator();
            using (var stop = new CancellationTokenSource())
            {
                await MetadataAsync(await connections.GetAsync(serial), camera.Credentials, stop.Token, new DoorEventProcessor(doorEvents));
                var doorControl = new DoorControlService(new DoorStationPortFinder(ports),
                    new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new ProductVersion()))), connections, new DoorCameras { Cameras = new[] { camera } }, doorEvents);
                Assert.True(await doorControl.OpenDoorAsync(serial));
                stop.Cancel();
            }
        }
        finally
        {
            SimulatedDevices.StateFile = null;
            SimulatedDevices.Reset();
            File.Delete(state);
        }
    }
}
