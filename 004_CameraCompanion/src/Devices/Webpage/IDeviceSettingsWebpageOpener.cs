using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using Common.OS;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Webpage
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Webpage.Private.DeviceSettingsWebpageOpener"/> that its callers use.
    /// </summary>
    public interface IDeviceSettingsWebpageOpener
    {
        Task OpenAppropriatePageForOldWebAsync(ConnectionInfo connectionInfo);

        Task OpenAppropriatePageForNewWebAsync(ConnectionInfo connectionInfo);
    }
}
