/*
 * Holds the position, size and visibility of one overlay rectangle in canvas units, and derives a
 * WPF Rect and a drawable geometry from them. Each setter stores its value through the base
 * Get/Set storage. It then raises change notification for every property, so bindings to the
 * derived Geometry and Rectangle refresh whenever any input changes. Scale resizes and moves the
 * rectangle together in one call.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay.Private
{
    using System.Windows;
    using System.Windows.Media;
    using Axis.UI.Mvvm;

    internal class RectangleControlViewModel : ViewModelBase, IRectangleControlViewModel
    {
        public RectangleControlViewModel()
        {
            // Visible by default, so Geometry yields a shape from the start.
            this.RectangleIsVisible = true;
        }

        public new double Height
        {
            get => this.Get<double>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public new double Width
        {
            get => this.Get<double>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public new double Top
        {
            get => this.Get<double>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public new double Left
        {
            get => this.Get<double>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public Geometry Geometry
        {
            get
            {
                // A hidden rectangle gives a null geometry, so nothing is drawn while its bounds
                // are still kept.
                if (!this.RectangleIsVisible)
                {
                    return null;
                }

                return new RectangleGeometry(new Rect(this.Left, this.Top, this.Width, this.Height));
            }
        }

        public Rect Rectangle => new Rect(this.Left, this.Top, this.Width, this.Height);

        public bool RectangleIsVisible
        {
            get => this.Get<bool>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Scales the shape by a factor of width [0;1] and height [0;1].
        /// </summary>
        /// <param name="widthScale">The relative change applied to width and left.</param>
        /// <param name="heightScale">The relative change applied to height and top.</param>
        public void Scale(double widthScale, double heightScale)
        {
            // Each factor is a relative change added to the current value. Width 100, left 20 and
            // widthScale 0.5 give width 150 and left 30. A factor of 0 leaves that axis unchanged,
            // and -1 collapses it to zero. Every assignment goes through a setter that already
            // notifies all properties.
            this.Width += this.Width * widthScale;
            this.Height += this.Height * heightScale;
            this.Left += this.Left * widthScale;
            this.Top += this.Top * heightScale;
            this.NotifyAllPropertiesChanged();
        }
    }
}
