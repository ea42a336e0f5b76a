using System.Windows.Controls;

namespace CameraCompanion.Recordings.Schedules.Private
{
    /// <summary>
    /// Interaction logic for ScheduleControl.xaml: the weekly schedules a recording runs on.
    /// </summary>
    internal partial class ScheduleControl : UserControl
    {
        public ScheduleControl()
        {
            InitializeComponent();
        }
    }
}
