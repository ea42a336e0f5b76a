using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The name proposed for a new site when the user gives none.
    /// </summary>
    internal interface IDefaultSiteName : IProductSetting<string>
    {
    }
}
