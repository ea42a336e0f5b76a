namespace CameraCompanion.Devices.ProductInfo.Private
{
    /// <summary>
    /// An unknown brand represents a brand that can not be retrieved for any reason
    /// </summary>
    internal class UnknownDeviceBrandInfo : DeviceBrandInfo
    {
        /// <summary>
        /// All names are empty strings and the type is Camera, the same defaults an absent ProdType
        /// gives.
        /// </summary>
        internal UnknownDeviceBrandInfo()
            : base(string.Empty, string.Empty, string.Empty, string.Empty, ProductType.Camera)
        {
        }
    }
}
