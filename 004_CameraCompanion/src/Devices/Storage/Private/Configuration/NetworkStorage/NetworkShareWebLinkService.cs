/*
 * Opens a storage device's web page through the shell after telling the user which credentials to
 * log in with. OpenWebLinkAsync resolves a host address and targets HTTP port 80.
 * OpenNvrWebLinkAsync builds the link from a cached NVR connection's address and HTTP port. Both
 * show the credentials message box before launching the link.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using Common.OS;
using Common.Settings;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal class NetworkShareWebLinkService : INetworkShareWebLinkService
    {
        private const string LinkFormat = "{0}://{1}:{2}";
        
        private readonly INvrAdminUserSetting nvrAdminUserSetting;
        private readonly IViewService viewService;
        private readonly IShell shell;
        private readonly INvrHostAddressResolver nvrHostAddressResolver;

        public NetworkShareWebLinkService(
            INvrAdminUserSetting nvrAdminUserSetting,
            IViewService viewService,
            IShell shell,
            INvrHostAddressResolver nvrHostAddressResolver)
        {
            this.nvrAdminUserSetting = nvrAdminUserSetting;
            this.viewService = viewService;
            this.shell = shell;
            this.nvrHostAddressResolver = nvrHostAddressResolver;
        }

        public async Task OpenWebLinkAsync(IViewModelBase owner, string address)
        {
            Parameter.RequiresNotNull(owner, nameof(owner));
            Parameter.RequiresNotNull(address, nameof(address));

            InformUserAboutCredentials(owner);
            
            // The link uses the resolved host, not the raw address argument, and the port is fixed
            // at 80 whatever the device's own settings are.
            var resolvedAddress = await nvrHostAddressResolver.ResolveHostAsync(address);
            await shell.StartAsync(
                string.Format(
                                CultureInfo.InvariantCulture,
                                LinkFormat,
                                "http",
                                resolvedAddress,
                                80u),
                    string.Empty,
                    ProcessWindowStyle.Normal);
        }

        public Task OpenNvrWebLinkAsync(IViewModelBase owner, DeviceConnectionInfo nvrDeviceConnectionInfo)
        {
            Parameter.RequiresNotNull(owner, nameof(owner));
            Parameter.RequiresNotNull(nvrDeviceConnectionInfo, nameof(nvrDeviceConnectionInfo));

            InformUserAboutCredentials(owner);

            return OpenNvrLinkAsync(nvrDeviceConnectionInfo);
        }

        private void InformUserAboutCredentials(IViewModelBase owner)
        {
            // The username comes from the stored admin user setting, while the password shown is
            // the fixed default constant.
            var username = nvrAdminUserSetting.Value;
            var password = DefaultCredentials.DefaultAxisPassword;
            
            viewService.ShowMessageBox(owner, Resources.OpenWebLink_Log_in_Information_Message.FormatUI(
                    username,
                    password),
                    Resources.OpenWebLink_Log_in_Information_Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
        }

        private Task OpenNvrLinkAsync(DeviceConnectionInfo nvrConnection)
        {
            // Unlike OpenWebLinkAsync, this path does no host resolution and reads the port from
            // the connection's security mode info.
            var url = string.Format(
                CultureInfo.InvariantCulture,
                LinkFormat,
                "http",
                nvrConnection.Address,
                nvrConnection.SecurityModeInfo.HttpPort);

            return shell.StartAsync(url);
        }
    }
}
