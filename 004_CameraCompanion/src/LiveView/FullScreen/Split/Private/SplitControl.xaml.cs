using System.Windows.Controls;

namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    /// <summary>
    /// The cells of the full-screen split, shown for <see cref="SplitControlViewModel"/>.
    /// </summary>
    internal partial class SplitControl : UserControl
    {
        public SplitControl()
        {
            InitializeComponent();
        }
    }
}
