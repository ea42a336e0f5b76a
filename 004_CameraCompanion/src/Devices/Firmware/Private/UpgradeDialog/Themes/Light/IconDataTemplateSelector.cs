/*
 * Chooses the icon template for a device button in the upgrade dialog. PritaRo devices get the NVR
 * icon. Other devices get a single-camera or multi-camera icon depending on how many snapshot view
 * models they hold.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog.Themes.Light
{
    internal class IconDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item,
                                                    DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            DeviceToggleButtonViewModel deviceToggleButtonViewModel = item as DeviceToggleButtonViewModel;

            if (element == null ||
                item == null ||
                deviceToggleButtonViewModel == null)
            {
                return null;
            }

            // The NVR check comes first, so snapshots are never looked at for such devices.
            if (deviceToggleButtonViewModel.DeviceModelInfo.ProductType == ProductType.PritaRo)
            {
                return element.FindResource("NvrDataTemplate") as DataTemplate;
            }

            var cameraSnapshotViewModels = deviceToggleButtonViewModel.SnapshotViewModels;
            // Exactly one snapshot means a single-camera device.
            if (cameraSnapshotViewModels != null &&
                cameraSnapshotViewModels.Count == 1)
            {
                return element.FindResource("CameraDataTemplate") as DataTemplate;
            }

            // Reached only with two or more snapshots, for example 3, which selects the
            // multi-camera template.
            if (cameraSnapshotViewModels != null &&
                cameraSnapshotViewModels.Any())
            {
                return element.FindResource("MultiCameraDataTemplate") as DataTemplate;
            }

            // With no snapshot list, or an empty one, no icon template is chosen.
            return null;
        }
    }
}
