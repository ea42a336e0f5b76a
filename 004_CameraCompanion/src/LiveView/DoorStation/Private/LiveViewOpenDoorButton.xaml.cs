namespace CameraCompanion.LiveView.DoorStation.Private
{
    using System.Windows.Controls;

    internal partial class LiveViewOpenDoorButton : UserControl
    {
        /// <summary>
        /// The unlock button of the live view's selected door station (view of LiveViewOpenDoorButtonViewModel).
        /// </summary>
        public LiveViewOpenDoorButton()
        {
            this.InitializeComponent();
        }
    }
}
