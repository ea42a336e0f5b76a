/*
 * Pairs a share address with a product type once and keeps both read-only; the address gets only a
 * null check, not a blank check.
 */
using Axis.Core.Contracts;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public class NetworkShareAddress
    {
        public NetworkShareAddress(string address, ProductType productType)
        {
            Parameter.RequiresNotNull(address);

            Address = address;
            ProductType = productType;
        }

        public string Address { get; }

        public ProductType ProductType { get; }
    }
}
