namespace CameraCompanion.LiveView.Private.TwoWayAudio
{
    using System.Windows.Controls;

    internal partial class TalkButton : UserControl
    {
        /// <summary>
        /// The live view's talk button (view of TalkButtonViewModel).
        /// </summary>
        public TalkButton()
        {
            this.InitializeComponent();
        }
    }
}
