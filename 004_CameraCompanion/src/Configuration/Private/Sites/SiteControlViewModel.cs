using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Workspace;
using CameraCompanion.Sites.ConfigurationSheet.Private;
using CameraCompanion.Sites.Export.Private;
using CameraCompanion.Sites.Name.Private;
using CameraCompanion.Sites.PelleTro.Private;
using Common.Help;
using Common.Telemetry;

namespace CameraCompanion.Configuration.Private.Sites
{
    /// <summary>
    /// A page without settings of its own: besides the site screens it holds, it supplies only the title, tooltip, help id and
    /// telemetry name.
    /// </summary>
    internal class SiteControlViewModel : ViewModelBase, ISiteControlViewModel
    {
        public SiteControlViewModel(IConfigurationAccessControlViewModel configurationAccessControlViewModel,
                                    NameControlViewModel nameControlViewModel,
                                    SiteExportViewModel siteExportViewModel,
                                    ConfigurationSheetControlViewModel configurationSheetControlViewModel,
                                    IPelleTroViewModel pelleTroViewModel)
        {
            ConfigurationAccessControlViewModel = configurationAccessControlViewModel;
            NameControlViewModel = nameControlViewModel;
            SiteExportViewModel = siteExportViewModel;
            ConfigurationSheetControlViewModel = configurationSheetControlViewModel;
            PelleTroViewModel = pelleTroViewModel;
        }

        public IConfigurationAccessControlViewModel ConfigurationAccessControlViewModel { get; }

        // The site's own screens the page holds: rename, export to file, configuration sheet, collaborators.
        public NameControlViewModel NameControlViewModel { get; }
        public SiteExportViewModel SiteExportViewModel { get; }
        public ConfigurationSheetControlViewModel ConfigurationSheetControlViewModel { get; }
        public IPelleTroViewModel PelleTroViewModel { get; }

        public string Title => Resources.SiteControlViewModel_Title;
        public string ToolTip => Resources.SiteControlViewModel_ToolTip;
        public HelpId HelpId => HelpId.Configuration_Site;
        public string TrackName => "Site control";
    }
}
