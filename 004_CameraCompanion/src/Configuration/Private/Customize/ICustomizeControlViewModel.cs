/*
 * Backs a customize page with a snapshot folder browser and a settable opening flag, plus
 * commands, label text and visibility for adding, changing or viewing contact information.
 */
using System.Windows;
using System.Windows.Input;
using Common.Telemetry;
using Axis.UI.Controls.Browse;

namespace CameraCompanion.Configuration.Private.Customize
{
    internal interface ICustomizeControlViewModel : IConfigurationItem, ITrackedItem
    {
        IFolderBrowserControlViewModel SnapshotDirectoryViewModel { get; }

        bool IsOpeningSnapshotFolder { get; set; }

        string AddChangeContactInformationText { get; }

        Visibility ViewContactInformationVisibility { get; }

        ICommand ShowAddEditContactInformationCommand { get; }

        ICommand ShowContactInformationCommand { get; }
    }
}
