/*
 * A RadioButton subclass with its own default style key and a boolean ShowBullet dependency
 * property. The property defaults to false and marks the control for re-render when it changes.
 * The class draws nothing itself, so its style has to read ShowBullet.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Devices.Firmware.Private.LabelRadioButton
{
    internal class LabelRadioSwitchControl : RadioButton
    {
        public static readonly DependencyProperty ShowBulletProperty;

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "This is the recommended way to define custom controls.")]
        static LabelRadioSwitchControl()
        {
            ShowBulletProperty = DependencyProperty.Register("ShowBullet", typeof(bool),
                                                 typeof(LabelRadioSwitchControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
            // Overriding the default style key makes WPF look up a style keyed by this type
            // instead of reusing the RadioButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelRadioSwitchControl), new FrameworkPropertyMetadata(typeof(LabelRadioSwitchControl)));
        }

        /// <summary>
        /// Bindings and XAML set ShowBulletProperty directly without going through this wrapper, so
        /// logic added to these accessors would be skipped.
        /// </summary>
        public bool ShowBullet
        {
            get { return (bool)GetValue(ShowBulletProperty); }
            set { SetValue(ShowBulletProperty, value); }
        }
    }
}
