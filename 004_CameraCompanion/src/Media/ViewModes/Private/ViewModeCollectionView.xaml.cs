using System.Windows.Controls;

namespace CameraCompanion.Media.ViewModes.Private
{
    /// <summary>
    /// The view of <see cref="ViewModeCollectionViewModel"/>.
    /// </summary>
    internal partial class ViewModeCollectionView : UserControl
    {
        public ViewModeCollectionView()
        {
            InitializeComponent();
        }
    }
}
