/*
 * Code-behind for the orientation control: it loads the markup and adds a bindable Label string.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using System.Windows;

    using CameraCompanion.Cameras.ImageSettings.Private.Controls;

    internal partial class ImageOrientationControl
    {
        /// <summary>
        /// Registered without metadata, so the default value is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
                nameof(Label),
                typeof(string),
                typeof(ImageOrientationControl));

        /// <summary>
        /// Loads the markup defined for this control.
        /// </summary>
        public ImageOrientationControl() => InitializeComponent();

        /// <summary>
        /// Bindings and XAML set the value through LabelProperty, bypassing this wrapper, so any
        /// extra logic added to these accessors would not run for them.
        /// </summary>
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
