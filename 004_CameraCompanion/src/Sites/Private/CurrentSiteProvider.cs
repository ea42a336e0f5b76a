namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The site in use, as the site service holds it.
    /// </summary>
    internal class CurrentSiteProvider : ICurrentSite
    {
        private readonly ISiteService siteService;

        public CurrentSiteProvider(ISiteService siteService)
        {
            this.siteService = siteService;
        }

        public Site Value
        {
            get => siteService.CurrentSite;
            set => siteService.CurrentSite = value;
        }
    }
}
