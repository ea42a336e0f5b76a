using Newtonsoft.Json;

namespace CameraCompanion.Devices.ProductInfo
{
    /// <summary>
    /// Represents the device brand information.
    /// </summary>
    public class DeviceBrandInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBrandInfo"/> class.
        /// </summary>
        /// <param name="brand">The device brand.</param>
        /// <param name="productFullName">The product full name.</param>
        /// <param name="productShortName">The product short name.</param>
        /// <param name="productNumber">The product number.</param>
        /// <param name="productType">The <see cref="ProductType"/>.</param>
        public DeviceBrandInfo(
            string brand,
            string productFullName,
            string productShortName,
            string productNumber,
            ProductType productType)
        {
            Brand = brand;
            ProductFullName = productFullName;
            ProductShortName = productShortName;
            ProductNumber = productNumber;
            ProductType = productType;
        }

        /// <summary>
        /// Gets the device brand.
        /// </summary>
        [JsonProperty("Brand", Required = Required.Always)]
        public string Brand { get; }

        /// <summary>
        /// Gets the product full name.
        /// </summary>
        [JsonProperty("ProdFullName", Required = Required.Always)]
        public string ProductFullName { get; }

        /// <summary>
        /// Gets the product short name.
        /// </summary>
        [JsonProperty("ProdShortName", Required = Required.Always)]
        public string ProductShortName { get; }

        /// <summary>
        /// Gets the product number.
        /// </summary>
        [JsonProperty("ProdNbr", Required = Required.Always)]
        public string ProductNumber { get; }

        /// <summary>
        /// Gets the product type.
        /// </summary>
        [JsonConverter(typeof(ProductTypeConverter))]
        [JsonProperty("ProdType")]
        public ProductType ProductType { get; }
    }
}
