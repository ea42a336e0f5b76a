/*
 * Backs the configuration view by holding a fixed list of pages and tracking which one is shown.
 * Setting the current page logs the change and keeps the outgoing page so NavigateToPrevious can
 * go back one step. It then passes the new page to the selected-item service and records a
 * telemetry menu-change event before storing the value.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Configuration.NonCameraDeviceConfig;
using CameraCompanion.Configuration.Private.Cameras;
using CameraCompanion.Configuration.Private.Customize;
using CameraCompanion.Configuration.Private.Sites;
using Common.Help;
using Common.Telemetry;

namespace CameraCompanion.Configuration.Private
{
    [SingleInstance]
    internal class ConfigurationControlViewModel : ViewModelBase, IConfigurationControlViewModel
    {
        private readonly ISelectedConfigurationItemService selectedConfigurationItemService;
        private IConfigurationItem previousConfigurationItem;

        public ConfigurationControlViewModel(ICameraSettingsControlViewModel cameraSettingsControlViewModel,
                                             IDevicesConfigurationViewModel devicesConfigurationViewModel,
                                             ICustomizeControlViewModel customizeControlViewModel,
                                             ISiteControlViewModel siteControlViewModel,
                                             ISelectedConfigurationItemService selectedConfigurationItemService)
        {
            this.selectedConfigurationItemService = selectedConfigurationItemService;

            // The pages appear in this order: camera settings, devices, site, customize. The first
            // one becomes the initial page.
            ConfigurationItems = new ObservableCollection<IConfigurationItem>()
            {
                cameraSettingsControlViewModel,
                devicesConfigurationViewModel,
                siteControlViewModel,
                customizeControlViewModel
            };
            // This goes through the setter, so the selected-item service is told about the initial
            // page. No telemetry is sent here because there was no current page yet.
            CurrentConfigurationItem = ConfigurationItems.FirstOrDefault();
        }

        public ObservableCollection<IConfigurationItem> ConfigurationItems
        {
            get => Get<ObservableCollection<IConfigurationItem>>();
            private set => Set(value);
        }

        public IConfigurationItem CurrentConfigurationItem
        {
            get => Get<IConfigurationItem>();
            set
            {
                if (value != null)
                {
                    Log.Info("ControlEvent - Changing configuration page to {0}", value);
                }

                // This is read before Set, so it holds the outgoing page. Only one step is kept,
                // so calling NavigateToPrevious repeatedly switches back and forth between two
                // pages.
                previousConfigurationItem = CurrentConfigurationItem;

                selectedConfigurationItemService.SetSelected(value);

                // This must run before Set, because TrackSubmenuUsed looks at the still-old
                // CurrentConfigurationItem to tell whether this is the first assignment.
                TrackSubmenuUsed(value);

                Set(value);
            }
        }

        public HelpId HelpId => CurrentConfigurationItem.HelpId;

        public string TrackName => "Configuration view";

        /// <summary>
        /// Until the page has changed at least once after construction, the previous page is null,
        /// so this sets the current page to null.
        /// </summary>
        public void NavigateToPrevious()
        {
            CurrentConfigurationItem = previousConfigurationItem;
        }


        private void TrackSubmenuUsed(IConfigurationItem newConfigurationItem)
        {
            // No event is sent when either the old page or the new one is null. That covers the
            // constructor's first assignment and any change to or from null.
            if (CurrentConfigurationItem != null && newConfigurationItem != null)
            {
                var data = TrackData.Create()
                                    .AddName(newConfigurationItem.TrackName);
                Track.Event(TelemetryCategory.Button, TelemetryLabel.MenuChange, data);
            }
        }
    }
}
