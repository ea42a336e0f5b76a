using Axis.Vapix.Disks;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.SDCard
{
    /// <summary>
    /// The members of SDCardAutoFormatService that its callers use.
    /// </summary>
    internal interface ISDCardAutoFormatService
    {
        Task SetAutoFormatAsync(Device device, CancellationToken ct);
    }
}
