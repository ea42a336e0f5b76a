/*
 * Holds the include and exclude rectangles drawn over the video view for first-generation motion
 * detection and keeps them in step with the overlay's size. When Width or Height changes by more
 * than the threshold, both rectangles are scaled by the relative change, so they keep their
 * proportional place on the view. The rectangles are laid out from a configuration only once the
 * view has loaded and a configuration has been supplied; whichever of OnLoaded or
 * UpdateMotionDetectionWindows happens second does the layout.
 */
using System;
using Axis.UI.Mvvm;
using System.Windows;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay;
using RectangleMath = CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay.RectangleMath;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private
{
    internal class RectangleOverlayControlViewModel : ViewModelBase, IRectangleOverlayControlViewModel
    {
        /// <summary>
        /// Size changes of 0.1 or less are stored without rescaling the rectangles.
        /// </summary>
        private const double DimensionComparisonThreshold = 0.1;
        private readonly IRectangleControlViewModel includeAreaViewModel;
        private readonly IRectangleControlViewModel excludeAreaViewModel;
        /// <summary>
        /// Used when the configuration's exclude window is empty. It is in the same camera
        /// coordinate space as the configured windows and is converted to overlay coordinates at
        /// layout time.
        /// </summary>
        private readonly System.Drawing.Rectangle defaultExcludeArea = new System.Drawing.Rectangle(2500, 2500, 5000, 5000);
        private Vmd1Configuration vmd1Configuration;
        private bool isLoaded;

        public RectangleOverlayControlViewModel(Func<IRectangleControlViewModel> rectangleViewModelProvider)
        {
            // The provider is called twice, so the include and exclude areas are separate
            // instances.
            includeAreaViewModel = rectangleViewModelProvider();
            excludeAreaViewModel = rectangleViewModelProvider();

            // Starting at 1 gives the setters a nonzero previous size to divide by.
            Height = 1;
            Width = 1;
        }

        public IRectangleControlViewModel IncludeAreaViewModel
        {
            get { return includeAreaViewModel; }
        }

        public IRectangleControlViewModel ExcludeAreaViewModel
        {
            get { return excludeAreaViewModel; }
        }

        public double Height
        {
            get { return Get<double>(); }
            set
            {
                // A zero size is ignored entirely, so the stored size never becomes zero and later
                // ratios never divide by zero.
                if (!value.Equals(0))
                {
                    if (Math.Abs(value - Height) > DimensionComparisonThreshold && !Height.Equals(0))
                    {
                        // Scale receives the fractional change, not the new-to-old ratio. For
                        // example, going from 200 to 300 passes 0.5, and from 200 to 100 passes
                        // -0.5.
                        includeAreaViewModel.Scale(0, (value - Height)/Height);
                        excludeAreaViewModel.Scale(0, (value - Height)/Height);
                    }
                    Set(value);
                }
            }
        }

        public double Width
        {
            get { return Get<double>(); }
            set
            {
                if (!value.Equals(0))
                {
                    if (Math.Abs(value - Width) > DimensionComparisonThreshold && !Width.Equals(0))
                    {
                        includeAreaViewModel.Scale((value - Width)/Width, 0);
                        excludeAreaViewModel.Scale((value - Width)/Width, 0);
                    }
                    Set(value);
                }
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            isLoaded = true;
            if (vmd1Configuration != null)
            {
                // Covers the case where the configuration arrived before the view loaded.
                InitializeDetectionAreas();
            }
        }

        /// <summary>
        /// May be called before the view loads; the settings are stored and laid out later in
        /// OnLoaded.
        /// </summary>
        public void UpdateMotionDetectionWindows(Vmd1Configuration settings)
        {
            vmd1Configuration = settings;
            if (isLoaded && vmd1Configuration != null)
            {
                InitializeDetectionAreas();
            }
        }

        private void InitializeDetectionAreas()
        {
            // This conversion takes Height before Width.
            Rect includedWindow = RectangleMath.TransformToComputerWindowCoordinates(vmd1Configuration.IncludeWindow, Height, Width);
            includeAreaViewModel.Left = includedWindow.X;
            includeAreaViewModel.Top = includedWindow.Y;
            includeAreaViewModel.Width = includedWindow.Width;
            includeAreaViewModel.Height = includedWindow.Height;

            // An empty exclude window falls back to the default area, so the exclude rectangle
            // always gets a position even when it is hidden.
            if (vmd1Configuration.ExcludeWindow != System.Drawing.Rectangle.Empty)
            {
                Rect excludedWindow = RectangleMath.TransformToComputerWindowCoordinates(vmd1Configuration.ExcludeWindow, Height, Width);
                excludeAreaViewModel.Left = excludedWindow.X;
                excludeAreaViewModel.Top = excludedWindow.Y;
                excludeAreaViewModel.Width = excludedWindow.Width;
                excludeAreaViewModel.Height = excludedWindow.Height;
            }
            else
            {
                Rect excludedWindow = RectangleMath.TransformToComputerWindowCoordinates(defaultExcludeArea, Height, Width);
                excludeAreaViewModel.Left = excludedWindow.X;
                excludeAreaViewModel.Top = excludedWindow.Y;
                excludeAreaViewModel.Width = excludedWindow.Width;
                excludeAreaViewModel.Height = excludedWindow.Height;
            }            
        }
    }
}
