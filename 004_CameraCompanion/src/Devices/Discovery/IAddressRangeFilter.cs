using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using System.Text.RegularExpressions;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.AddressRangeFilter"/> that its callers use.
    /// </summary>
    public interface IAddressRangeFilter
    {
        bool IsAllowed(string address);
    }
}
