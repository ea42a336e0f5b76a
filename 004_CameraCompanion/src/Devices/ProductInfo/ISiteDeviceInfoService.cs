/*
 * Try-pattern lookup of site device entries by serial number. The bool reports whether the lookup
 * succeeded.
 */
using System.Collections.Generic;

namespace CameraCompanion.Devices.ProductInfo
{
    internal interface ISiteDeviceInfoService
    {
        bool TryGetSiteDeviceInfo(string serialNumber, out IEnumerable<SiteDeviceInfo> siteDeviceInfo);
    }
}
