/*
 * View model for the switch that password-protects the configuration workspace. It reads and
 * writes the shared configuration access setting and derives two visibilities, one from that
 * setting and one from whether the site has a password. While it is loaded it listens for password
 * changes. Removing the password turns configuration protection off, and any password change
 * refreshes every binding.
 */
using CameraCompanion.Sites.Access.Password;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.Wpf.Constants;
using AssemblyResources = CameraCompanion.Properties.Resources;
using System.Windows;

namespace CameraCompanion.Sites.Access.Workspace
{
    internal class ConfigurationAccessControlViewModel : ViewModelBase, IConfigurationAccessControlViewModel
    {
        private readonly IConfigurationAccess configurationAccess;
        private readonly IChangePasswordService changePasswordService;

        public ConfigurationAccessControlViewModel(IConfigurationAccess configurationAccess, IChangePasswordService changePasswordService)
        {
            Parameter.RequiresNotNull(configurationAccess);
            Parameter.RequiresNotNull(changePasswordService);

            this.configurationAccess = configurationAccess;
            this.changePasswordService = changePasswordService;
        }
        
        /// <summary>
        /// The control is visible only while configuration protection is switched on.
        /// </summary>
        public Visibility ControlVisibility { get { return configurationAccess.Value ? Visibility.Visible : Visibility.Collapsed; } }

        /// <summary>
        /// The password information is shown only when the site has no password.
        /// </summary>
        public Visibility PasswordInformationVisibility { get { return IsSitePasswordProtected ? Visibility.Collapsed : Visibility.Visible; } }

        public bool IsConfigurationProtected
        {
            get { return configurationAccess.Value; }
            set
            {
                Log.Info("Setting configuration workspace protected to {0}", value);
                configurationAccess.Value = value;
                // All properties are refreshed because both visibilities depend on this value or
                // on the same services.
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsSitePasswordProtected { get { return changePasswordService.IsPasswordProtected; } }


        public override void OnLoaded()
        {
            base.OnLoaded();
            // Subscribing on load and unsubscribing on unload keeps the password service from
            // holding this view model after the view has gone.
            changePasswordService.PasswordChanged += PasswordChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            changePasswordService.PasswordChanged -= PasswordChanged;
        }

        private void PasswordChanged(object sender, PasswordChangedEventArgs e)
        {
            if (e.IsPasswordRemoved)
            {
                // Going through the property setter logs the change and writes the setting, and
                // the setter already notifies. The call below then notifies again for the other
                // password changes.
                IsConfigurationProtected = false;
            }
            NotifyAllPropertiesChanged();
        }
    }
}
