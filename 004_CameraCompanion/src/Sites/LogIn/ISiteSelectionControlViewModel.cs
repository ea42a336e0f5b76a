/*
 * Declares the site selection view model: an observable site list, a settable current site,
 * visibilities for the single-site and combo box views, and an async refresh from the site
 * service.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Sites.LogIn.Private;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace CameraCompanion.Sites.LogIn {
    internal interface ISiteSelectionControlViewModel : IViewModelBase {
        ObservableCollection<SiteViewModel> Sites { get; }
        SiteViewModel CurrentSite { get; set; }
        Visibility SingleSiteVisibility { get; }
        Visibility SiteComboBoxVisibility { get; }
        Task RefreshSitesFromServiceAsync();
    }
}
