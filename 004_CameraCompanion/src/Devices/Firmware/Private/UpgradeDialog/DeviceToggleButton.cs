/*
 * Extends ToggleButton with two dependency properties, ModelName and IsLoading, which styles and
 * bindings can set and read alongside the checked state.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class DeviceToggleButton : ToggleButton
    {
        /// <summary>
        /// Registered without metadata, so ModelName defaults to null, while IsLoading defaults to
        /// false.
        /// </summary>
        public static readonly DependencyProperty ModelNameProperty = DependencyProperty.Register(nameof(ModelName),
            typeof(string), typeof(DeviceToggleButton));

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register(nameof(IsLoading), typeof(bool), typeof(DeviceToggleButton), new PropertyMetadata(false));


        public string ModelName
        {
            get { return (string)GetValue(ModelNameProperty); }
            set { SetValue(ModelNameProperty, value); }
        }
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

    }
}
