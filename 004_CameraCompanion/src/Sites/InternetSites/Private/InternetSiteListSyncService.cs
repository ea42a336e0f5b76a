using Axis.Core.Logging;
using Axis.Web.OAuth;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private
{
    /// <summary>
    /// Pulls the cloud site list: cloud sites missing here are added, renamed ones renamed, and
    /// cloud sites removed elsewhere dropped. Only sites with a cloud version are cloud (SolmeBex)
    /// sites; the NorraRia folder sites carry none and are left alone.
    /// </summary>
    internal class InternetSiteListSyncService : IInternetSiteListSyncService
    {
        private readonly IInternetSiteService internetSiteService;
        private readonly ISiteService siteService;
        private readonly ISiteListSettingService siteListSettingService;

        public InternetSiteListSyncService(IInternetSiteService internetSiteService, ISiteService siteService, ISiteListSettingService siteListSettingService)
        {
            this.internetSiteService = internetSiteService;
            this.siteService = siteService;
            this.siteListSettingService = siteListSettingService;
        }

        public async Task SynchronizeSiteListAsync(TokenCredentials credentials, CancellationToken ct)
        {
            var internetSites = (await internetSiteService.ListSitesAsync(credentials, ct)).ToList();
            var localSites = siteListSettingService.Sites.ToList();

            foreach (var internetSite in internetSites)
            {
                var localSite = localSites.FirstOrDefault(s => s.InternetId == internetSite.InternetId);
                if (localSite == null)
                {
                    Log.Info("Adding site from the cloud: {0}", internetSite);
                    siteService.AddNewSite(internetSite.Name, internetSite.InternetId, internetSite.InternetVersion);
                }
                else if (localSite.Name != internetSite.Name)
                {
                    siteListSettingService.RenameSite(localSite.Id, internetSite.Name);
                }
            }

            var removedSites = localSites
                .Where(s => s.IsInternetSite && s.InternetVersion.HasValue && internetSites.All(i => i.InternetId != s.InternetId))
                .ToList();
            if (removedSites.Any())
            {
                Log.Info("Removing sites no longer in the cloud: {0}", string.Join(", ", removedSites));
                siteListSettingService.RemoveSites(removedSites.Select(s => s.Id.ToString()));
            }
        }
    }
}
