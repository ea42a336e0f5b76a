/*
 * Code-behind for a single thumbnail video tile, which only loads its XAML-defined content.
 */
namespace CameraCompanion.LiveView.Thumbnails
{
    using System.Windows.Controls;

    internal partial class ThumbnailVideoControl : UserControl
    {
        public ThumbnailVideoControl()
        {
            this.InitializeComponent();
        }
    }
}
