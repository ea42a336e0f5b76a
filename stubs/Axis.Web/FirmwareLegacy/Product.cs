// Stand-in for the maker's firmware web-service library (legacy API): a product and its
// firmware releases.
namespace Axis.Web.FirmwareLegacy
{
    using System.Collections.Generic;
    using System.Linq;

    public class Product
    {
        public Product(string name, IEnumerable<FirmwareInfo> firmwareList)
        {
            Name = name;
            FirmwareList = firmwareList.ToList();
        }

        public string Name { get; }

        public IReadOnlyList<FirmwareInfo> FirmwareList { get; }
    }
}
