namespace CameraCompanion.Devices.ProductInfo.Private
{
    /// <summary>
    /// Raw product type strings that map to the DoorStation and PritaRo members of ProductType.
    /// </summary>
    internal static class ProductTypeValues
    {
        public const string DoorStation = "Network Video Door Station";
        public const string PritaRo = "RECORDER";
    }
}
