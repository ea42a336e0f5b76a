/*
 * View model for renaming the current site in place. The SiteName setter compares the typed text
 * with currentSiteName to drive IsEditing and IsEditingVisibility. ChangeNameCommand validates and
 * trims the name, then renames the site through the site service. CancelCommand restores the
 * stored name. OnLoaded fills currentSiteName, so it must run before editing.
 */
namespace CameraCompanion.Sites.Name.Private
{
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    internal class NameControlViewModel : ViewModelBase
    {
        private readonly ISiteService siteService;
        private readonly SiteNameValidationRule siteNameValidationRule;
        private readonly RelayCommandAsync changeNameCommand;
        private readonly ICommand cancelCommand;

        /// <summary>
        /// Baseline for the editing state; it is updated only on load and after a rename.
        /// </summary>
        private string currentSiteName;

        public NameControlViewModel(ISiteService siteService)
        {
            this.siteService = siteService;
            this.IsEditing = false;
            this.IsEditingEnabled = true;

            this.changeNameCommand = new RelayCommandAsync(this.ChangeSiteNameAsync);
            this.cancelCommand = new RelayCommand(this.UndoChanges);
            this.siteNameValidationRule = new SiteNameValidationRule(this.siteService);

            this.RegisterValidators(() => this.SiteName, this.siteNameValidationRule);
        }

        public RelayCommandAsync ChangeNameCommand => this.changeNameCommand;

        public ICommand CancelCommand => this.cancelCommand;

        public string SiteName
        {
            get => this.Get<string>();
            set
            {
                this.Set(value);
                // Example: with currentSiteName "Lobby", typing "Lobby 2" sets IsEditing true and
                // shows the edit controls, and typing "Lobby" again hides them. While
                // IsEditingEnabled is false, IsEditing stays false.
                this.IsEditing = this.SiteName != this.currentSiteName && this.IsEditingEnabled;
                this.IsEditingVisibility = this.IsEditing
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }
        }

        public Visibility IsEditingVisibility
        {
            get => this.Get<Visibility>();
            set => this.Set(value);
        }

        public bool IsEditing
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public bool IsEditingEnabled
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Set before SiteName, so the setter compares equal and editing starts off.
            this.currentSiteName = this.siteService.CurrentSite.Name;
            this.SiteName = this.siteService.CurrentSite.Name;
            this.IsEditingVisibility = Visibility.Hidden;
        }

        private async Task ChangeSiteNameAsync()
        {
            if (this.siteNameValidationRule.Validate(this.SiteName))
            {
                this.SiteName = this.SiteName.Trim();
                Log.Info("ControlEvent - Changed site name to {0}", this.SiteName);
                this.IsEditing = false;
                // Disabled during the rename, so the SiteName assignment after the call cannot
                // switch editing back on.
                this.IsEditingEnabled = false;
                this.IsEditingVisibility = Visibility.Hidden;
                await this.siteService.RenameSiteAsync(this.SiteName);
                if (this.siteService.CurrentSite.Name != this.SiteName)
                {
                    // Other site has the same name
                    this.SiteName = this.siteService.CurrentSite.Name;
                }

                // The name the service ended up with becomes the new baseline.
                this.currentSiteName = this.SiteName;
                this.IsEditingEnabled = true;
                this.IsEditingVisibility = Visibility.Hidden;
            }
        }

        private void UndoChanges()
        {
            // Assigned through the setter, so IsEditing turns false and the edit controls are
            // hidden.
            this.SiteName = this.currentSiteName;
        }
    }
}
