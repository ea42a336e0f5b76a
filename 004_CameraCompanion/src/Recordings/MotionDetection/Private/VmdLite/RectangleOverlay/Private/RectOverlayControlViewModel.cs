/*
 * Keeps the include and exclude rectangles of the VMD Lite overlay in step with the overlay's
 * size. Callers store the device areas with UpdateMotionDetectionWindows, and OnLoaded converts
 * them to overlay coordinates for the current Width and Height. After that, each size change
 * passes the relative change to the Scale method of both rectangle view models.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite.RectangleOverlay.Private
{
    using System;
    using System.Windows;
    using Axis.UI.Mvvm;
    using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay;

    internal class RectOverlayControlViewModel : ViewModelBase, IRectOverlayControlViewModel
    {
        /// <summary>
        /// Size changes within this margin are treated as no change: the rectangles aren't
        /// rescaled, though the new value is still stored.
        /// </summary>
        private const double DimensionComparisonThreshold = 0.001;

        /// <summary>
        /// Used when the exclude area is Rect.Empty: a 1 by 1 rectangle with its top-left at (-0.5,
        /// -0.5), in the coordinates RectangleMath converts from.
        /// </summary>
        private static readonly Rect DefaultExcludeArea = new Rect(-0.5, -0.5, 1, 1);

        private readonly IRectangleControlViewModel includeAreaViewModel;

        private readonly IRectangleControlViewModel excludeAreaViewModel;

        private Rect includeAreaRectangle;

        private Rect excludeAreaRectangle;

        /// <summary>
        /// The provider is called twice so the include and exclude areas get separate view models.
        /// </summary>
        public RectOverlayControlViewModel(Func<IRectangleControlViewModel> rectangleViewModelProvider)
        {
            this.includeAreaViewModel = rectangleViewModelProvider();
            this.excludeAreaViewModel = rectangleViewModelProvider();
            this.Height = 1;
            this.Width = 1;
        }

        public IRectangleControlViewModel IncludeAreaViewModel => this.includeAreaViewModel;

        public IRectangleControlViewModel ExcludeAreaViewModel => this.excludeAreaViewModel;

        public double Height
        {
            get
            {
                return this.Get<double>(nameof(this.Height));
            }

            set
            {
                // A zero size is ignored, so the last nonzero size is kept as the base for later
                // scaling.
                if (!value.Equals(0))
                {
                    if (!(Math.Abs(value - this.Height) <= DimensionComparisonThreshold))
                    {
                        // No scaling happens while the stored size is still 0, since the factor
                        // below would divide by zero.
                        if (!this.Height.Equals(0))
                        {
                            // Example: growing from 200 to 300 passes a vertical factor of (300 -
                            // 200) / 200 = 0.5 and a horizontal factor of 0.
                            this.includeAreaViewModel.Scale(0, (value - this.Height) / this.Height);
                            this.excludeAreaViewModel.Scale(0, (value - this.Height) / this.Height);
                        }
                    }

                    this.Set(value, nameof(this.Height));
                }
            }
        }

        public double Width
        {
            get
            {
                return this.Get<double>(nameof(this.Width));
            }

            set
            {
                if (!value.Equals(0))
                {
                    if (!(Math.Abs(value - this.Width) <= DimensionComparisonThreshold))
                    {
                        if (!this.Width.Equals(0))
                        {
                            // Example: shrinking from 400 to 200 passes a horizontal factor of
                            // -0.5.
                            this.includeAreaViewModel.Scale((value - this.Width) / this.Width, 0);
                            this.excludeAreaViewModel.Scale((value - this.Width) / this.Width, 0);
                        }
                    }

                    this.Set(value, nameof(this.Width));
                }
            }
        }

        /// <summary>
        /// Areas are placed only here, so UpdateMotionDetectionWindows must run before load; later
        /// calls only change the stored rectangles until the next load.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            this.InitializeDetectionAreas();
        }

        public void UpdateMotionDetectionWindows(Rect includeArea, Rect excludeArea)
        {
            this.includeAreaRectangle = includeArea;
            this.excludeAreaRectangle = excludeArea;
        }

        private void InitializeDetectionAreas()
        {
            var includeWindow = RectangleMath.TransformToComputerWindowCoordinatesForVmdLite(
                this.includeAreaRectangle,
                this.Width,
                this.Height);
            this.includeAreaViewModel.Left = includeWindow.X;
            this.includeAreaViewModel.Top = includeWindow.Y;
            this.includeAreaViewModel.Width = includeWindow.Width;
            this.includeAreaViewModel.Height = includeWindow.Height;

            // Only Rect.Empty selects the default; an exclude area that was never set stays a
            // zero-size rectangle at the origin, which is not Rect.Empty.
            if (this.excludeAreaRectangle.Equals(Rect.Empty))
            {
                var defaultArea = RectangleMath.TransformToComputerWindowCoordinatesForVmdLite(
                    DefaultExcludeArea,
                    this.Width,
                    this.Height);
                this.excludeAreaViewModel.Left = defaultArea.X;
                this.excludeAreaViewModel.Top = defaultArea.Y;
                this.excludeAreaViewModel.Width = defaultArea.Width;
                this.excludeAreaViewModel.Height = defaultArea.Height;
            }
            else
            {
                var excludeWindow = RectangleMath.TransformToComputerWindowCoordinatesForVmdLite(
                    this.excludeAreaRectangle,
                    this.Width,
                    this.Height);
                this.excludeAreaViewModel.Left = excludeWindow.X;
                this.excludeAreaViewModel.Top = excludeWindow.Y;
                this.excludeAreaViewModel.Width = excludeWindow.Width;
                this.excludeAreaViewModel.Height = excludeWindow.Height;
            }
        }
    }
}
