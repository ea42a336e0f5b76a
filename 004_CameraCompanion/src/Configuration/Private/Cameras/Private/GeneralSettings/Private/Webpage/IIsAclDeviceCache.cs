/*
 * Resolves asynchronously, by serial number, whether a device counts as Acl.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings.Private.Webpage
{
    internal interface IIsAclDeviceCache
    {
        Task<bool> IsAclDeviceAsync(string serialNumber);
    }
}
