using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using Axis.Vapix.DeviceService;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Https.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.Https.Private;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private.UserAccount;
using CameraCompanion.SetupWizard.Private;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.ConfigurationSheet.Private;
using CameraCompanion.Sites.CreateSite.Private;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Tests that set the simulated devices' state file (shared by the process) run alone.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SimulatedDevicesStateFile
    {
        public const string Name = "Simulated devices' state file";
    }

    [Collection(SimulatedDevicesStateFile.Name)]
    public partial class SitesStoreTests
    {
        [Fact]
        public async Task Wizard_SiteWithAPasswordAndTwoCameras_IsFoundAfterARestartOfSettingsAndDevices()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SitesStore", Guid.NewGuid().ToString("N"))).FullName;
            SimulatedDevices.StateFile = Path.Combine(folder, SimulatedDevices.DataFileName);
            SimulatedDevices.Reset();
            try
            {
                var (sites, create, _) = Program(folder);
                var connections = new DeviceConnectionInfoCache();
                var completed = false;
                var page = new CreateSiteControlViewModel(sites, null);
                var wizard = new WizardControlViewModel(new WizardExecuteActions(() => { }, () => completed = true), page, null, next => null, next => null, null, next => null,
                    new NoCommandRequery(), create, new AddableCameraConverter(connections), new NonCameraDeviceConverter(connections));
                var changes = new List<string>();
                wizard.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

                // The page's password boxes hand their text over (CreateSiteControl.xaml.cs); Next follows the page.
                page.SiteName = "Shop";
                page.Password = "site-pw";
                Assert.False(wizard.CanNavigateToNext);
                page.ConfirmPassword = "site-pw";
                Assert.True(wizard.CanNavigateToNext);
                Assert.Contains(nameof(wizard.CanNavigateToNext), changes);

                // Next (its check of the default password shows a WPF message box) takes the page's part; the add-cameras page adds the
                // two cameras it logged in to, the finish page sets them up on HTTPS (the user keeps each one's certificate) and its install
                // gives them the site account, and Close completes the wizard.
                page.AppendConfigurationResult(wizard.ConfigurationResult);
                var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
                var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, new UseHttp());
                var param = new ParamClientWrapper(new ParamClient(), converter);
                var admin = new CameraAdminUserName();
                admin.SetSettingsService(new NothingStored());
                var install = new UserInstallation(new DeviceUserAccountService(new UsersClientWrapper(new UsersClient(), converter), new CredentialsVerifier(param, converter), admin, converter));
                var (certificates, modes) = (new DeviceCertificateClient(param, new CertificateClient(), new Common.SystemServices.TimeSource()), new SecurityModeDeviceClient(param, new VapixDeviceForSecurityModeFactory()));
                var https = new WizardHttpsConfigurationService(new HttpsConfigurationService(certificates, modes, new SecurityModeService(modes, null, null), new DelayService(),
                    new CertificateConfigurationService(new TrustedDeviceCertificateCache(), null, certificates, null, new LiveViewTests.KeepProposedCertificate()), provider, connections, new VapixDeviceForSecurityModeFactory()));
                foreach (var (name, serial, address) in new[] { ("Door", "ACCC8E000011", "127.0.0.11"), ("Yard", "ACCC8E000012", "127.0.0.12") })
                {
                    connections.AddOrUpdate(new DeviceConnectionInfo(serial, address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
                    var camera = new WizardCamera(name, serial, new NetworkCredential("root", "pass"), 0, "M3106-L Mk II", false, false, 1, "10.12.114", address,
                        new DeviceCapabilities(), ProductType.Camera, false);
                    wizard.ConfigurationResult.AddedCameras.Add(camera);
                }

                await https.ConfigureHttpsAndUpdateCacheAsync(wizard.ConfigurationResult.AddedCameras);
                foreach (var camera in wizard.ConfigurationResult.AddedCameras)
                {
                    await install.InstallAdminAndUpdateRootUserAsync(new InstallCamera(camera, null), wizard.ConfigurationResult.Password);
                }

                await (Task)typeof(WizardControlViewModel).GetMethod("CompleteWizardAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, null);
                Assert.True(completed);

                // The network settings dialog gives camera Gate a new address; the program ends and starts again: its settings from
                // their files, the devices from their state file.
                await new Axis.Vapix.AssignIP.AssignIPClient().SetStaticIpAsync(new Axis.Vapix.VapixDevice("127.0.0.16", 80, new NetworkCredential("root", "pass")),
                    "127.0.0.26", "255.0.0.0", "127.0.0.1", CancellationToken.None);
                SimulatedDevices.SaveState();
                SimulatedDevices.Reset();
                var (restarted, _, cameras) = Program(folder);
                Assert.Equal("Shop", restarted.CurrentSite.Name);
                Assert.Equal("127.0.0.26", SimulatedDevices.TryFindBySerialNumber("ACCC8E000016").Address);
                Assert.Equal("Door 127.0.0.11 ACCC8E000011,Yard 127.0.0.12 ACCC8E000012", string.Join(",", cameras.Cameras.Select(c => $"{c.Name} {c.Address} {c.SerialNumber}")));
                Assert.All(new[] { "ACCC8E000011", "ACCC8E000012" }, serial => Assert.Equal("site-pw", SimulatedDevices.TryFindBySerialNumber(serial).FindUser("ACCAdmin")?.Password));

                // The site holds the cameras' HTTPS set-up, and the log-in builds their connections from it: HTTPS on the HTTPS port.
                var logIn = new DeviceConnectionFactory(new SecurityModeService(null, cameras, null), new ExternalDeviceConfigurationHelper(), null);
                Assert.All(cameras.Cameras, c => Assert.Equal((true, 443u, "https", 443), (c.HttpsConfiguration.IsConfigured, c.HttpsConfiguration.Port,
                    logIn.CreateLoginConnection(c).DeviceConnectionInfo.Protocol, logIn.CreateLoginConnection(c).DeviceConnectionInfo.Port)));
            }
            finally
            {
                SimulatedDevices.StateFile = null;
                SimulatedDevices.Reset();
                Directory.Delete(folder, true);
            }
        }

        // WPF's command requery (not under Mono): the views re-read the commands' states.
        private class NoCommandRequery : ICommandManagerService
        {
            public void InvalidateRequerySuggested() { }
        }

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) => SetSettingsService(new NothingStored());
        }

        private class NothingStored : ISettingsService
        {
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
        }
    }
}
