/*
 * Declares the configuration workspace: an observable collection of items, a settable current item
 * and backward navigation. Help and telemetry roles come through the inherited interfaces.
 */
using System.Collections.ObjectModel;
using CameraCompanion.ApplicationWindow.Workspace;

namespace CameraCompanion.Configuration
{
    internal interface IConfigurationControlViewModel : IWorkspace, global::Common.Help.IHelpSource, global::Common.Telemetry.ITrackedItem
    {
        ObservableCollection<IConfigurationItem> ConfigurationItems { get; }

        IConfigurationItem CurrentConfigurationItem { get; set; }

        void NavigateToPrevious();
    }
}
