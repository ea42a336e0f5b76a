using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.DefaultSiteName</c>.
    /// </summary>
    internal interface IDefaultSiteName : IProductSetting<string>
    {
    }
}
