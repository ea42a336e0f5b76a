/*
 * Code-behind for the profile selection user control; its only work is loading the XAML markup.
 */
using System.Windows.Controls;

namespace CameraCompanion.Recordings.Profiles.Private
{
    /// <summary>
    /// Interaction logic for ProfileSelectionControl.xaml
    /// </summary>
    internal partial class ProfileSelectionControl : UserControl
    {
        public ProfileSelectionControl()
        {
            InitializeComponent();
        }
    }
}
