using CameraCompanion.Devices.Chipset;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.Applications.Vmd4
{
    /// <summary>
    /// The members of <see cref="Vmd4AcapInfoBuilder"/> that its callers use.
    /// </summary>
    public interface IVmd4AcapInfoBuilder
    {
        System.Threading.Tasks.Task<AcapInstallInfo> BuildAsync(Device device, System.Threading.CancellationToken ct);
    }
}
