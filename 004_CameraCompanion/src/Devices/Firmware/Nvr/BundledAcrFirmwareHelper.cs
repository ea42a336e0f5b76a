/*
 * Makes sure the product list holds, for the product named "ObbeVia Recorder", a firmware entry at
 * or above the bundled version, adding an entry that points to the bin file in the local firmware
 * folder when none is found. The input comes back unchanged when such an entry exists; otherwise a
 * new list is built.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Devices.Firmware.Nvr
{
    public static class BundledAcrFirmwareHelper
    {
        private const string BundledAcrFirmwareVersion = "1.20.1";
        private static readonly string Acr120FirmwarePath = $"firmware{Path.DirectorySeparatorChar}Companion_Recorder_1_20_1.bin";

        public static IEnumerable<Product> GetProductListUpdatedWithBundledAcrFirmwareVersion(IEnumerable<Product> products)
        {
            Parameter.RequiresNotNull(products, nameof(products));

            // SingleOrDefault throws if two products share this name, and gives null if none does.
            var acr = products.SingleOrDefault(p => p.Name == "ObbeVia Recorder");

            var acrFirmware120 = acr?.FirmwareList.FirstOrDefault(fw => fw.Version >= new FirmwareVersion(BundledAcrFirmwareVersion));

            if (acrFirmware120 != null)
            {
                return products;
            }

            var updatedfirmwareList = acr?.FirmwareList.ToList() ?? new List<FirmwareInfo>();
            updatedfirmwareList.Add(CreateBundledFirmwareInfo());

            var updatedProduct = new Product("ObbeVia Recorder", updatedfirmwareList);

            // The old entry is dropped, so the rebuilt product ends up last in the returned list.
            var updatedtList = products.Where(p => p.Name != "ObbeVia Recorder").ToList();
            updatedtList.Add(updatedProduct);

            return updatedtList;
        }

        public static FirmwareInfo CreateBundledFirmwareInfo()
        {
            return new FirmwareInfo(BundledAcrFirmwareVersion, Acr120FirmwarePath);
        }
    }
}
