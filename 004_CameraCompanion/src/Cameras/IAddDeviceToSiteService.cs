using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Private.AddDeviceToSiteService"/> that its callers use.
    /// </summary>
    public interface IAddDeviceToSiteService
    {
        Task AddDevicesAsync(IEnumerable<AddableCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices, bool incrementLocalSite);

        Task AddNonCameraDeviceAsync(string serialNumber, string name, ProductType productType);
    }
}
