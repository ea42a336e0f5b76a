/*
 * View model for one entry in the site-switching list. It wraps a Site and exposes a command that
 * logs the switch, records a telemetry event and passes the site to the callback supplied by its
 * creator.
 */
namespace CameraCompanion.Sites.SwitchToSite
{
    using System;
    using System.Windows.Input;
    using Common;
    using global::Common.Telemetry;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    
    internal class SwitchableSiteViewModel : ViewModelBase
    {
        private readonly Site site;
        private readonly Action<Site> switchSiteAction;
        private readonly ICommand switchSiteCommand;

        public SwitchableSiteViewModel(Site site, Action<Site> switchSiteAction)
        {
            // A null site or callback is rejected here by Parameter.RequiresNotNull.
            Parameter.RequiresNotNull(site);
            Parameter.RequiresNotNull(switchSiteAction);
            this.switchSiteCommand = new RelayCommand(this.SwitchSite);
            this.site = site;
            this.switchSiteAction = switchSiteAction;
        }

        public ICommand SwitchSiteCommand => this.switchSiteCommand;

        public string Name => this.Site.Name;

        public Site Site => this.site;

        private void SwitchSite()
        {
            Log.Info("ControlEvent - Switching Site to {0}", this.site.Name);
            Track.Event(TelemetryCategory.Ui, TelemetryLabel.SitesMenuSwitchCamera);
            // The callback performs the switch itself; this class only records the switch and
            // forwards the site.
            this.switchSiteAction(this.site);
        }
    }
}
