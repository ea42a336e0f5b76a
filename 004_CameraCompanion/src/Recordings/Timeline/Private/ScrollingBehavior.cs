/*
 * Lets a binding drive a ScrollViewer's vertical scroll position. Writing VerticalOffset stores
 * the value in a dependency property, and that property's change callback scrolls the attached
 * viewer.
 */
using System.Windows;
using System.Windows.Controls;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Timeline.Private
{
    internal class ScrollingBehavior : BehaviorBase<ScrollViewer>
    {
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            "VerticalOffset",
            typeof(double),
            typeof(ScrollingBehavior),
            new PropertyMetadata(OnVerticalOffsetChanged));

        public double VerticalOffset
        {
            // The getter reads the viewer's live offset, not the stored property value, so the two
            // can differ after the user scrolls.
            get { return this.AssociatedObject.VerticalOffset; }
            set { this.SetValue(VerticalOffsetProperty, value); }
        }

        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ReSharper disable once PossibleNullReferenceException
	    var behaviour = (ScrollingBehavior)d;
            double verticalOffset = (double)e.NewValue;
            behaviour.AssociatedObject.ScrollToVerticalOffset(verticalOffset);
        }
    }
}
