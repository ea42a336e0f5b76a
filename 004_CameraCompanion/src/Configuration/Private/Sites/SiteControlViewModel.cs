using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Workspace;
using Common.Help;
using Common.Telemetry;

namespace CameraCompanion.Configuration.Private.Sites
{
    /// <summary>
    /// A page without settings of its own: it supplies only the title, tooltip, help id and
    /// telemetry name.
    /// </summary>
    internal class SiteControlViewModel : ViewModelBase, ISiteControlViewModel
    {
        public SiteControlViewModel(IConfigurationAccessControlViewModel configurationAccessControlViewModel)
        {
            ConfigurationAccessControlViewModel = configurationAccessControlViewModel;
        }

        public IConfigurationAccessControlViewModel ConfigurationAccessControlViewModel { get; }

        public string Title => Resources.SiteControlViewModel_Title;
        public string ToolTip => Resources.SiteControlViewModel_ToolTip;
        public HelpId HelpId => HelpId.Configuration_Site;
        public string TrackName => "Site control";
    }
}
