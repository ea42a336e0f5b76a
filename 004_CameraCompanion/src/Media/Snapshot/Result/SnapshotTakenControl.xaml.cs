/*
 * Code-behind for a control that flashes when a new snapshot image arrives. Setting SnapshotSource
 * to an image starts the control's SnapshotAnimation storyboard. When the animation completes, the
 * source is cleared back to null, which leaves the control ready for the next image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CameraCompanion.Media.Snapshot.Result
{
    /// <summary>
    /// Interaction logic for SnapshotTakenControl.xaml
    /// </summary>
    internal partial class SnapshotTakenControl : UserControl
    {
        /// <summary>
        /// Its change callback drives the flash, and only non-null values start it.
        /// </summary>
        public static readonly DependencyProperty SnapshotSourceProperty =
          DependencyProperty.Register(nameof(SnapshotSource), typeof(ImageSource), typeof(SnapshotTakenControl), new PropertyMetadata(OnSnapshotSourceChanged));

        private static readonly DependencyProperty IsSnapshotTakenProperty =
          DependencyProperty.Register(nameof(IsSnapshotTaken), typeof(bool), typeof(SnapshotTakenControl));

        public SnapshotTakenControl()
        {
            InitializeComponent();
        }

        public ImageSource SnapshotSource
        {
            get => (ImageSource)GetValue(SnapshotSourceProperty);
            set => SetValue(SnapshotSourceProperty, value);
        }

        private bool IsSnapshotTaken
        {
            get => (bool)GetValue(IsSnapshotTakenProperty);
            set => SetValue(IsSnapshotTakenProperty, value);
        }

        private static void OnSnapshotSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (SnapshotTakenControl)d;

            // Null arrives here whenever the completion handler clears the source, and it must not
            // restart the animation.
            if ((ImageSource)e.NewValue == null)
            {
                return;
            }

            control.IsSnapshotTaken = true;
            control.IsSnapshotTaken = false;

            // No trigger watches IsSnapshotTaken and the markup's Loaded trigger flashes only once,
            // so each new image starts the flash here.
            ((Storyboard)control.Resources["SnapshotAnimation"]).Begin(control);
        }

        /// <summary>
        /// Clearing the source means that the same image, when assigned again later, still counts
        /// as a change. A dependency property raises its callback only when the value differs.
        /// </summary>
        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            SetValue(SnapshotSourceProperty, null);
        }
    }
}
