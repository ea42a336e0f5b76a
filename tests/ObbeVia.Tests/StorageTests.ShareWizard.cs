using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using Axis.Vapix;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddManually;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Information;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using Xunit;
using Resources = CameraCompanion.Properties.Resources;

namespace ObbeVia.Tests
{
    /// <summary>The add-network-share wizard pages over the share lister, on the simulated recorder as storage device.</summary>
    public class ShareWizardTests
    {
        private const string Camera = "ACCC8E000011";

        /// <summary>The command requery of WPF, which mono lacks.</summary>
        private class NoRequery : ICommandManagerService
        {
            public void InvalidateRequerySuggested() { }
        }

        private class UseHttp : Common.Settings.ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class Store : Common.Settings.ISettingsService
        {
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) { }
        }

        /// <summary>The wizard's pages in WizardPagesProvider's order, without the share selection page: its WPF
        /// Visibility members do not load under mono (so neither does WizardPagesProvider.GetPages).</summary>
        internal class LoadablePages : IWizardPagesProvider
        {
            private readonly INetworkShareNameSetting shareName;
            private readonly IListSharesClient lister;

            public LoadablePages(INetworkShareNameSetting shareName, IListSharesClient lister)
            {
                this.shareName = shareName;
                this.lister = lister;
            }

            public IReadOnlyList<IWizardPage> GetPages(Func<Task> navigate, Action changed, bool someCamerasRequireAcr) => new List<IWizardPage>
            {
                new NetworkShareDiscoveryControlViewModel(new NetworkShareDiscoveryParameters(navigate, changed, someCamerasRequireAcr), null, null),
                new ShareCredentialsControlViewModel(false, lister),
                new ShareCredentialsControlViewModel(true, lister),
                new NetworkShareControlViewModel(shareName, null),
                new NetworkShareAutoConfigControlViewModel(navigate, changed, null),
                new AddStorageUserControlViewModel(changed),
                new NetworkShareInfoControlViewModel()
            };
        }

        /// <summary>The simulated recorder at 127.0.0.19 holding one share for the camera.</summary>
        private static async Task<ListSharesClient> RecorderWithShareAsync()
        {
            SimulatedDevices.Reset();
            await new StorageClient().AddShareAsync(new VapixDevice("127.0.0.19", 80, new NetworkCredential("root", "pass")), Camera, "Door", "secret", 1000, CancellationToken.None);
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000099", "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, useHttp);
            return new ListSharesClient(connections, new DeviceFactory(connections, null, null, (s, c) => new Device(s, c)), new CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private.NvrStorageClientWrapper(new StorageClient(), converter));
        }

        /// <summary>Job: after the device and its credentials, the wizard has the device's shares for the share selection page.</summary>
        [Fact]
        public async Task Wizard_ListsTheStorageDevicesShares_WithTheGivenCredentials()
        {
            var lister = await RecorderWithShareAsync();
            var shareName = new NetworkShareName();
            shareName.SetSettingsService(new Store());
            var pages = new LoadablePages(shareName, lister).GetPages(() => Task.FromResult(0), () => { }, false);
            var configuration = new NetworkShareWizardConfiguration();
            var discovery = (INetworkShareDiscoveryControlViewModel)pages[0];
            discovery.IsEnteringManually = false;
            discovery.Address = "127.0.0.19";
            discovery.AppendConfigurationResult(configuration);

            var credentials = (IShareCredentialsControlViewModel)pages[1];
            var administrator = pages[2];
            await credentials.ApplyConfigurationResultAsync(configuration);
            await administrator.ApplyConfigurationResultAsync(configuration);
            credentials.UserName = "root";
            credentials.Password = "pass";
            Assert.True(await credentials.OnNavigatingToNextAsync());
            credentials.AppendConfigurationResult(configuration);

            Assert.False(credentials.IsSkipped);
            Assert.True(administrator.IsSkipped);
            Assert.Equal(Camera, Assert.Single(configuration.ShareNames));
            Assert.Equal("root", configuration.DiscoveryUserName);
        }

        /// <summary>Credentials for a host no storage device is known at are refused with the no-contact text.</summary>
        [Fact]
        public async Task CredentialsPage_UnknownHost_StaysWithNoContact()
        {
            var lister = await RecorderWithShareAsync();
            var page = new ShareCredentialsControlViewModel(false, lister);
            await page.ApplyConfigurationResultAsync(new NetworkShareWizardConfiguration { Device = new NetworkStorageDeviceViewModel(false, new NetworkShareDevice(null, "127.0.0.77", null), null) });
            page.UserName = "root";

            Assert.False(await page.OnNavigatingToNextAsync());
            Assert.Equal(Resources.ListShares_NoContact, page.StatusText);
        }
    }
}
