/*
 * Chooses the WPF template for a device's content area in the upgrade dialog. PritaRo devices get
 * the NVR template and all other devices get the camera template.
 */
using System.Windows;
using System.Windows.Controls;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog.Themes.Light
{
    internal class ContentDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            DeviceToggleButtonViewModel deviceToggleButtonViewModel = item as DeviceToggleButtonViewModel;

            // Returning null lets WPF fall back to its default presentation for unknown items.
            if (element == null || deviceToggleButtonViewModel == null)
            {
                return null;
            }

            if (deviceToggleButtonViewModel.DeviceModelInfo.ProductType == ProductType.PritaRo)
            {
                // FindResource looks the key up through the element's resource tree and throws if
                // no resource has that key.
                return element.FindResource("NvrContentDataTemplate") as DataTemplate;
            }

            return element.FindResource("CameraContentDataTemplate") as DataTemplate;
        }
    }
}
