/*
 * Product categories. Unknown is listed first, so it is the default value of an unset ProductType.
 */
namespace CameraCompanion.Devices.ProductInfo
{
    public enum ProductType
    {
        Unknown,
        Camera,
        PritaRo,
        DoorStation,
    }
}
