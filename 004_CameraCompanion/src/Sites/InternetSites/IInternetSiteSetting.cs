using Common.Settings;

namespace CameraCompanion.Sites.InternetSites
{
    /// <summary>
    /// Setting kept by <c>Settings.InternetSiteSetting</c>.
    /// </summary>
    internal interface IInternetSiteSetting : IReadWriteSetting<Sites.InternetSites.InternetSiteSerializable>
    {
    }
}
