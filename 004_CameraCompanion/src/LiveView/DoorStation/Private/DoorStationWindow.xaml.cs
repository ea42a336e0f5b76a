using System.Windows;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// The call window of a door station; all behaviour is in the markup and the view model.
    /// </summary>
    internal partial class DoorStationWindow : Window
    {
        public DoorStationWindow()
        {
            InitializeComponent();
        }
    }
}
