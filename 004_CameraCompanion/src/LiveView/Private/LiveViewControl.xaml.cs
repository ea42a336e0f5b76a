namespace CameraCompanion.LiveView.Private
{
    using System.Windows.Controls;

    /// <summary>
    /// The live view workspace page, shown for <see cref="LiveViewControlViewModel"/>.
    /// </summary>
    internal partial class LiveViewControl : UserControl
    {
        public LiveViewControl()
        {
            this.InitializeComponent();
        }
    }
}
