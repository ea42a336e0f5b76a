/*
 * Installs and configures addons for one device or for a sequence of devices of a given product
 * type, asynchronously and cancellably.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Configuration.Validators;
using CameraCompanion.Devices.ProductInfo;
using Axis.Vapix.Applications;
using Axis.Vapix.Addon;

namespace CameraCompanion.Devices.Applications.Addons
{
    public interface IAddonInstallationService
    {
        Task InstallAndConfigureAsync(IEnumerable<Device> devices, ProductType productType, CancellationToken ct);

        Task InstallAndConfigureAsync(Device device, ProductType productType, CancellationToken ct);
    }
}
