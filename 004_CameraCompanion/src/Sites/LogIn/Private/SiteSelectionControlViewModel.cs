using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Axis.UI.Mvvm;

namespace CameraCompanion.Sites.LogIn.Private
{
    /// <summary>
    /// The site picker of the log-in page. Picking another site makes it the current site and shows
    /// the sign-in page again for it; deleting a site goes through the delete service.
    /// </summary>
    internal class SiteSelectionControlViewModel : ViewModelBase, ISiteSelectionControlViewModel
    {
        private readonly Action showSignInPageAction;
        private readonly ISiteService siteService;
        private readonly IDeleteSiteService deleteSiteService;

        public SiteSelectionControlViewModel(Action showSignInPageAction, ISiteService siteService, IDeleteSiteService deleteSiteService)
        {
            this.showSignInPageAction = showSignInPageAction;
            this.siteService = siteService;
            this.deleteSiteService = deleteSiteService;
            Sites = new ObservableCollection<SiteViewModel>();
        }

        public ObservableCollection<SiteViewModel> Sites { get; }

        public SiteViewModel CurrentSite
        {
            get => Get<SiteViewModel>();
            set
            {
                Set(value);
                if (value != null && siteService.CurrentSite?.Id != value.Site.Id)
                {
                    siteService.CurrentSite = value.Site;
                    showSignInPageAction();
                }
            }
        }

        public Visibility SingleSiteVisibility => Sites.Count == 1 ? Visibility.Visible : Visibility.Collapsed;

        public Visibility SiteComboBoxVisibility => Sites.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The list is filled each time the log-in page shows the picker.
        /// </summary>
        public override Task OnLoadedAsync() => RefreshSitesFromServiceAsync();

        public Task RefreshSitesFromServiceAsync()
        {
            Sites.Clear();
            foreach (var site in siteService.Sites)
            {
                Sites.Add(new SiteViewModel(site, DeleteSiteAsync));
            }

            // Set through the backing store, so refreshing does not count as the user picking a site.
            Set(Sites.FirstOrDefault(s => s.Site.Id == siteService.CurrentSite?.Id) ?? Sites.FirstOrDefault(), nameof(CurrentSite));
            NotifyAllPropertiesChanged();
            return Task.FromResult(true);
        }

        private async Task DeleteSiteAsync(Guid id)
        {
            if (await deleteSiteService.DeleteSiteAsync(id, this))
            {
                await RefreshSitesFromServiceAsync();
                showSignInPageAction();
            }
        }
    }
}
