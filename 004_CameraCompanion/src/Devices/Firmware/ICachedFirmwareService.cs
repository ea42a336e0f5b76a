namespace CameraCompanion.Devices.Firmware
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.FirmwareLegacy;

    /// <summary>
    /// The firmware server's products with the given names, from a list refreshed at most hourly.
    /// </summary>
    internal interface ICachedFirmwareService
    {
        Task<IEnumerable<Product>> GetProductsAsync(IEnumerable<string> productNames, CancellationToken ct = default);
    }
}
