using Axis.Core.DependencyInjection;
using Common.Settings;
using System.Linq;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SerialNumberFilter"/> that its callers use.
    /// </summary>
    public interface ISerialNumberFilter
    {
        bool IsFiltered(string serialNumber);
    }
}
