/*
 * Declares the site switch flyout: search text, the current and switchable sites, the open state,
 * an opening call that yields a site, and moving the selection to the next or previous site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.SwitchToSite {
    internal interface ISwitchSiteFlyOutControlViewModel {
        string SearchText { get; set; }

        SwitchableSiteViewModel CurrentSite { get; set; }
        IEnumerable<SwitchableSiteViewModel> SwitchableSites { get; }

        bool IsFlyOutOpen { get; set; }

        Task<Site> OpenFlyOutAsync();

        void SelectNextSite();
        void SelectPreviousSite();
    }
}
