/*
 * A base user control for one image setting. It hides itself when its data context reports the
 * setting as unsupported. It also swaps its tooltip with the enabled state, so a separate message
 * shows while the control is disabled.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    internal class ImageSettingControl : UserControl
    {
        public static readonly DependencyProperty ToolTipWhenDisabledProperty =
            DependencyProperty.Register(
                "ToolTipWhenDisabled", typeof(string), typeof(ImageSettingControl), new
                    PropertyMetadata(ToolTipWhenDisabledPropertyChanged));

        public ImageSettingControl()
        {
            DataContextChanged += HandleDataContextChanged;
            IsEnabledChanged += HandleIsEnabledChanged;
        }

        public string ToolTipWhenDisabled
        {
            get => (string) GetValue(ToolTipWhenDisabledProperty);
            set => SetValue(ToolTipWhenDisabledProperty, value);
        }

        private static void ToolTipWhenDisabledPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e) =>
            ((ImageSettingControl) d).HandleToolTipWhenDisabledChanged();

        private void HandleToolTipWhenDisabledChanged()
        {
            // WPF shows no tooltips on disabled elements unless ShowOnDisabled is set, and this
            // text is only shown while the control is disabled.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
            SetToolTip();
        }

        private void HandleDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // A null data context, or one that is not ISupportable, leaves visibility unchanged.
            // Nothing here sets the control back to Visible.
            if ((DataContext as ISupportable)?.IsSupported == false)
            {
                Visibility = Visibility.Collapsed;
            }
        }

        private void HandleIsEnabledChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            SetToolTip();
        }

        private void SetToolTip()
        {
            // Called on both enabled changes and text changes, so the tooltip stays current
            // whichever of the two changes first.
            ToolTip = IsEnabled ? null : ToolTipWhenDisabled;
        }
    }
}
