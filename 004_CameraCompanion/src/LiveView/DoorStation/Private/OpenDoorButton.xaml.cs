namespace CameraCompanion.LiveView.DoorStation.Private
{
    using System.Windows.Controls;

    internal partial class OpenDoorButton : UserControl
    {
        /// <summary>
        /// The unlock button of a door station's video (view of OpenDoorButtonViewModel).
        /// </summary>
        public OpenDoorButton()
        {
            this.InitializeComponent();
        }
    }
}
