/*
 * Drives the flyout in which the user picks another site to switch to, and returns the choice
 * through a task. OpenFlyOutAsync lists every site except the current one, opens the flyout and
 * returns a task. That task completes with the chosen Site, or with null once the flyout closes
 * without a choice. SearchText filters the list without regard to case, and Next and Previous move
 * the selection through the filtered list. SwitchSite and the IsFlyOutOpen setter share the
 * pending TaskCompletionSource, and whichever completes it first sets the result.
 */
namespace CameraCompanion.Sites.SwitchToSite
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using global::Common.Help;

    [SingleInstance]
    internal class SwitchSiteFlyOutControlViewModel : ViewModelBase, ISwitchSiteFlyOutControlViewModel
    {
        private readonly IHelpService helpService;
        private readonly ISiteService siteService;

        private IList<SwitchableSiteViewModel> switchableSites;

        private TaskCompletionSource<Site> siteTask;

        public SwitchSiteFlyOutControlViewModel(ISiteService siteService, IHelpService helpService)
        {
            this.siteService = siteService;
            this.helpService = helpService;
            this.switchableSites = new List<SwitchableSiteViewModel>();
            this.SwitchSiteCommand = new RelayCommand(this.SwitchSite, this.CanSwitchToSite);
            this.HelpCommand = new RelayCommand(this.ShowHelp);
            this.CloseFlyOutCommand = new RelayCommand(() => { this.IsFlyOutOpen = false; });
            this.NextCommand = new RelayCommand(this.SelectNextSite, this.CanSwitchToSite);
            this.PreviousCommand = new RelayCommand(this.SelectPreviousSite, this.CanSwitchToSite);
        }

        public bool IsFlyOutOpen
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                if (!value)
                {
                    this.UserControlWidth = 0;
                    // Before OpenFlyOutAsync has ever run there is no pending request to finish.
                    this.siteTask?.TrySetResult(null);
                }
                else
                {
                    this.UserControlWidth = 1;
                }

                this.Set(value);
            }
        }

        public int UserControlWidth
        {
            get
            {
                return this.Get<int>();
            }

            private set
            {
                this.Set(value);
            }
        }

        public ICommand SwitchSiteCommand { get; }

        public ICommand HelpCommand { get; }

        public ICommand NextCommand { get; }

        public ICommand PreviousCommand { get; }

        public ICommand CloseFlyOutCommand { get; }

        public IEnumerable<SwitchableSiteViewModel> SwitchableSites
        {
            get
            {
                // Recomputed on every read: a name matches when it contains the search text
                // ignoring case, so "lab" matches "Main Lab", and empty search text matches every
                // site; the order comes from a comparer built from the search text.
                return this.switchableSites
                    .Where(site => site.Name.ToUpperInvariant().Contains(this.SearchText.ToUpperInvariant()))
                    .OrderBy(i => i.Name, new SiteNameCustomSorter(this.SearchText))
                    .ToList();
            }
        }

        public SwitchableSiteViewModel CurrentSite
        {
            get
            {
                return this.Get<SwitchableSiteViewModel>();
            }

            set
            {
                this.Set(value);
            }
        }

        public Visibility NoSitesVisibility
        {
            get
            {
                return this.SwitchableSites.Any() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public bool IsSearchBoxFocused { get; private set; }

        public string SearchText
        {
            get
            {
                // Null is read as empty, which keeps the Contains filter in SwitchableSites
                // working before any text is typed.
                return this.Get<string>() ?? string.Empty;
            }

            set
            {
                // The first notification refreshes the filtered list; the selection then moves to
                // its first entry, or null when nothing matches, and the second notification
                // publishes that selection.
                this.Set(value);
                this.NotifyAllPropertiesChanged();
                this.CurrentSite = this.SwitchableSites.FirstOrDefault();
                this.NotifyAllPropertiesChanged();
            }
        }

        public Task<Site> OpenFlyOutAsync()
        {
            // Set false here and true after the first notification, so bindings see false and then
            // true on every opening.
            this.IsSearchBoxFocused = false;
            this.siteTask = new TaskCompletionSource<Site>();
            this.SetSiteList();
            this.IsFlyOutOpen = true;
            this.NotifyAllPropertiesChanged();
            this.IsSearchBoxFocused = true;
            this.NotifyAllPropertiesChanged();
            return this.siteTask.Task;
        }

        public void SelectNextSite()
        {
            // At the last entry the selection stays put; otherwise, with three sites and the
            // second selected, IndexOf gives 1 and the selection moves to index 2.
            if (this.CurrentSite != this.SwitchableSites.Last())
            {
                // SwitchableSites builds a new list on every read, but from the same item objects,
                // so IndexOf finds the current selection.
                var index = this.SwitchableSites.ToList().IndexOf(this.CurrentSite);
                this.CurrentSite = this.SwitchableSites.ElementAt(++index);
                this.NotifyAllPropertiesChanged();
            }
        }

        public void SelectPreviousSite()
        {
            if (this.CurrentSite != this.SwitchableSites.First())
            {
                var index = this.SwitchableSites.ToList().IndexOf(this.CurrentSite);
                this.CurrentSite = this.SwitchableSites.ElementAt(--index);
                this.NotifyAllPropertiesChanged();
            }
        }

        private bool CanSwitchToSite()
        {
            return this.SwitchableSites.Any();
        }

        private void SetSiteList()
        {
            // Every site except the current one, matched by Id, each given SwitchSite as its
            // callback so that an entry can trigger the switch itself.
            this.switchableSites =
                this.siteService.Sites.Where(site => site.Id != this.siteService.CurrentSite.Id)
                    .Select(site => new SwitchableSiteViewModel(site, this.SwitchSite))
                    .OrderBy(site => site.Name).ToList();

            // SwitchableSites applies the current SearchText, which only a switch clears, so text
            // left in a flyout that was closed still filters the new list.
            if (this.SwitchableSites.Any())
            {
                this.CurrentSite = this.SwitchableSites.FirstOrDefault();
            }
        }

        private void SwitchSite()
        {
            this.SwitchSite(this.CurrentSite.Site);
        }

        private void SwitchSite(Site site)
        {
            // Completed first with the chosen site; the TrySetResult(null) that runs when the
            // flyout closes below then has no effect.
            this.siteTask.TrySetResult(site);
            this.switchableSites = new List<SwitchableSiteViewModel>();
            this.SearchText = string.Empty;
            this.IsFlyOutOpen = false;
        }

        private void ShowHelp()
        {
            Log.Info("ControlEvent - show help id: {0}", HelpId.SwitchSites);
            // Closing first completes any pending OpenFlyOutAsync task with null, before help is
            // shown.
            this.IsFlyOutOpen = false;
            this.helpService.ShowHelp(this, HelpId.SwitchSites);
        }
    }
}
