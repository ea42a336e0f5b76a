using System.Windows.Controls;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    /// <summary>
    /// One camera of the full-screen sequence, shown for <see cref="SequenceItemControlViewModel"/>.
    /// </summary>
    internal partial class SequenceItemControl : UserControl
    {
        public SequenceItemControl()
        {
            InitializeComponent();
        }
    }
}
