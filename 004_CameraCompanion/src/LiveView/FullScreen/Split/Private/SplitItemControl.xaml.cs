/*
 * Code-behind for one grid cell. It passes mouse moves to the cell view model's command. On a
 * stylus press-and-hold or two-finger tap, it opens the live content's context menu, which stands
 * in for a right-click on touch input.
 */
using System.Windows.Controls;
using System.Windows.Input;


namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    internal partial class SplitItemControl : UserControl
    {
        public SplitItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A mouse move shows the cursor again; the cell's command takes the event.
        /// </summary>
        private void ForwardMouseMove(object sender, MouseEventArgs e)
        {
            (DataContext as SplitItemControlViewModel)?.MouseMoveCommand.Execute(e);
        }

        private void SystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (e.SystemGesture == System.Windows.Input.SystemGesture.HoldEnter ||
                e.SystemGesture == System.Windows.Input.SystemGesture.TwoFingerTap)
            {
                // The placement target anchors the menu to the live content, so it opens over this
                // cell.
                LiveContentControl.ContextMenu.PlacementTarget = LiveContentControl;
                LiveContentControl.ContextMenu.IsOpen = true;
            }
        }
    }
}
