using System.Reflection;
using CameraCompanion.Sites;

namespace CameraCompanion.ApplicationWindow.Private
{
    /// <summary>
    /// The product name of this assembly, followed by the current site when there is one, e.g.
    /// "TELVONEX Companion - Office".
    /// </summary>
    internal class TitleService : ITitleService
    {
        private static readonly string ProductName =
            typeof(TitleService).Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

        private readonly ISiteService siteService;

        public TitleService(ISiteService siteService)
        {
            this.siteService = siteService;
        }

        public string Title
        {
            get
            {
                var siteName = siteService.CurrentSite?.Name;
                return string.IsNullOrEmpty(siteName) ? ProductName : ProductName + " - " + siteName;
            }
        }
    }
}
