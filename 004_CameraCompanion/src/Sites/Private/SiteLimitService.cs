using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// Runs the action while fewer sites than the limit exist; otherwise tells the user, over the
    /// host view, that no more sites can be created.
    /// </summary>
    internal class SiteLimitService : ISiteLimitService
    {
        // No setting names the site limit; this is the number of sites one computer may hold.
        internal const int SiteLimit = 50;

        private readonly ISiteService siteService;
        private readonly IViewService viewService;

        public SiteLimitService(ISiteService siteService, IViewService viewService)
        {
            this.siteService = siteService;
            this.viewService = viewService;
        }

        public void InvokeIfSiteLimitNotReached(Action action, IViewModelBase hostViewModel)
        {
            if (CanAddSite(hostViewModel))
            {
                action();
            }
        }

        public async Task InvokeIfSiteLimitNotReachedAsync(Func<Task> asyncAction, IViewModelBase hostViewModel)
        {
            if (CanAddSite(hostViewModel))
            {
                await asyncAction();
            }
        }

        private bool CanAddSite(IViewModelBase hostViewModel)
        {
            if (siteService.Sites.Count() < SiteLimit)
            {
                return true;
            }

            Log.Info("Site limit of {0} reached", SiteLimit);
            viewService.ShowMessageBox(hostViewModel, Resources.LogInControlViewModel_SiteLimitReached, Resources.LogInControlViewModel_SiteLimitReachedTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
        }
    }
}
