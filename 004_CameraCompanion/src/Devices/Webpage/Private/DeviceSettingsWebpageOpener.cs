/*
 * Opens a device's settings page through the shell, building the link from the connection's
 * address and HTTP port. Old-web devices get the basic operator page path, and new-web devices get
 * the site root.
 */
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using Common.OS;

namespace CameraCompanion.Devices.Webpage.Private
{
    internal class DeviceSettingsWebpageOpener : IDeviceSettingsWebpageOpener
    {
        private const string OldSettingsWebpageLinkFormat = "{0}://{1}:{2}/operator/basic.shtml";
        private const string ACASettingsWebpageLinkFormat = "{0}://{1}:{2}";

        private readonly IShell shell;

        public DeviceSettingsWebpageOpener(IShell shell)
        {
            this.shell = shell;
        }

        public Task OpenAppropriatePageForOldWebAsync(ConnectionInfo connectionInfo)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));

            return DisplayDevicePageAsync(
                OldSettingsWebpageLinkFormat,
                connectionInfo.Address,
                connectionInfo.SecurityModeInfo.HttpPort);
        }

        public Task OpenAppropriatePageForNewWebAsync(ConnectionInfo connectionInfo)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));

            return DisplayDevicePageAsync(
                ACASettingsWebpageLinkFormat,
                connectionInfo.Address,
                connectionInfo.SecurityModeInfo.HttpPort);
        }

        private Task DisplayDevicePageAsync(string linkFormat, string address, uint port)
        {
            Log.Info("ControlEvent - Display device homepage");

            var link = string.Format(
                CultureInfo.InvariantCulture,
                linkFormat,
                "http",
                address,
                port);

            // Started with no arguments and a normal window, which leaves it to the shell to pick
            // the handler for the link.
            return shell.StartAsync(link, "", ProcessWindowStyle.Normal);
        }
    }
}
