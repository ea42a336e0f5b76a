/*
 * Dialog view model for configuration errors that adds nothing to the help-enabled dialog base
 * except an unknown help id.
 */
#region

using Axis.UI.Mvvm;
using Common.Help;

#endregion

namespace CameraCompanion.Configuration.Private.Cameras.Private {
    internal class ConfigurationErrorDialogViewModel : HelpEnabledDialogViewModelBase, IConfigurationErrorDialogViewModel {
        public ConfigurationErrorDialogViewModel(IHelpService helpService) : base(HelpId.Unknown, helpService) { }
    }
}
