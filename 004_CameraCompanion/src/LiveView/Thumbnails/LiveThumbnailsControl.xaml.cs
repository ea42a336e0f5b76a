/*
 * Code-behind for the thumbnail strip control; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
namespace CameraCompanion.LiveView.Thumbnails
{
    using System.Windows.Controls;

    using Axis.UI.Mvvm;

    internal partial class LiveThumbnailsControl : UserControl
    {
        public LiveThumbnailsControl()
        {
            this.InitializeComponent();
        }
    }
}
