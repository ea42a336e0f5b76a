using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Recordings.Thumbnails
{
    /// <summary>Interaction logic for CameraSelectionControl.xaml</summary>
    internal partial class CameraSelectionControl : UserControl
    {
        /// <summary>Maximum desired number of ticks between two events touching the screen</summary>
        private const int TicksBetweenTouches = 100;

        /// <summary>Initializes a new <see cref="CameraSelectionControl"/>.</summary>
        public CameraSelectionControl()
        {
            InitializeComponent();

            // The context menu lives in its own visual tree, so it is given this control's name
            // scope to let names inside it resolve against the control.
            NameScope.SetNameScope(CameraListContextMenu, NameScope.GetNameScope(this));
        }


        /// <summary>Called when the user changes selected camera on the list.</summary>
        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CameraListBox.SelectedItem != null)
            {
                // Keeps a selection made from code or by touch visible in the list. A cleared
                // selection is skipped because there is nothing to scroll to.
                CameraListBox.ScrollIntoView(CameraListBox.SelectedItem);
            }
        }

        /// <summary>Called when the user right clicks on the list.</summary>
        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;   // To block ContextMenu from opening in ListBox.
        }

        /// <summary>Called when a stylus or touch system gesture occurs on a camera list item.</summary>
        private void OnStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            // Two-finger tap or press-and-hold is used to open context menu
            if (e.SystemGesture == SystemGesture.TwoFingerTap || e.SystemGesture == SystemGesture.HoldEnter)
            {
                SelectionGrid.ContextMenu.PlacementTarget = SelectionGrid;
                SelectionGrid.ContextMenu.IsOpen = true;
            }
            // Touch gesture for mouse down is used to select camera
            else if (e.SystemGesture == SystemGesture.Tap)
            {
                ListBoxItem selectedCamera = sender as ListBoxItem;
                if (selectedCamera == null)
                    return;
                // If two or more touches detected at the same time, ignore selection:
                if (SelectionControl.TouchesOver.Count() > 1)
                {
                    // A multi-touch tap selects nothing but still updates the last-touch
                    // timestamp, so a single tap right after it is also ignored.
                    ticksAtLastTouch = e.Timestamp;
                }
                // On iiyama Meeting Lite TiltUp touch twice the transparent glass. When that custom
                // UI is reached the second touch hit below on the screen, thus selecting another camera
                // in the list. This if-test is to moderate the touches registered:
                else if (Math.Abs(ticksAtLastTouch - e.Timestamp) > TicksBetweenTouches)
                {
                    selectedCamera.IsSelected = true;
                    ticksAtLastTouch = e.Timestamp;
                    // A tap inside the time window is left unhandled.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// This starts at zero, so the first tap is accepted only if its timestamp differs from
        /// zero by more than TicksBetweenTouches. Accepted taps and multi-touch taps update this field.
        /// </summary>
        private int ticksAtLastTouch;
    }
}
