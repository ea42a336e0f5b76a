/*
 * Returns a read-only collection of a device's installed camera applications, looked up by serial
 * number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.Applications;
using PdfSharpCore.Drawing;

namespace CameraCompanion.Devices.Applications
{
    public interface IInstalledApplicationsCache
    {
        Task<IReadOnlyCollection<CameraApplication>> GetInstalledApplicationsAsync(string serialNumber);
    }
}
