using Common.Settings;

namespace CameraCompanion
{
    /// <summary>
    /// Setting kept by <c>Settings.ProductName</c>: the product name of the program's version info.
    /// </summary>
    internal interface IProductNameSetting : IProductSetting<string>
    {
    }
}
