using System.Windows.Controls;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    /// <summary>
    /// The full-screen sequence, shown for <see cref="SequenceControlViewModel"/>.
    /// </summary>
    internal partial class SequenceControl : UserControl
    {
        public SequenceControl()
        {
            InitializeComponent();
        }
    }
}
