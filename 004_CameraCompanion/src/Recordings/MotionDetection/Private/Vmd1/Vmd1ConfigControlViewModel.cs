/*
 * Backs the first-generation motion detection configuration control, which offers a sensitivity
 * picker, an exclude-area toggle and the rectangle overlay. The constructor seeds all three from
 * an existing Vmd1Configuration. VmdConfiguration reads the current rectangles back from the
 * overlay, converts them to camera coordinates and builds a new configuration with the selected
 * sensitivity.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay;
using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay;
using RectangleMath = CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay.RectangleMath;
using CameraCompanion.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class Vmd1ConfigControlViewModel : ViewModelBase, IVmd1ConfigControlViewModel
    {
        private readonly IRectangleOverlayControlViewModel rectangleOverlayControlViewModel;

        public Vmd1ConfigControlViewModel(Vmd1Configuration vmd1Configuration, IRectangleOverlayControlViewModel rectangleOverlayControlViewModel)
        {
            this.rectangleOverlayControlViewModel = rectangleOverlayControlViewModel;
            // The dictionary must exist before PopulateSensitivityList, which fills this same
            // instance in place after it has been set.
            VideoMotionSensitivities = new Dictionary<MotionDetectionSensitivity, string>();
            PopulateSensitivityList(vmd1Configuration.Sensitivity);
            // The setter also sets the exclude rectangle's visibility, so an empty exclude window
            // in the configuration starts with that rectangle hidden.
            IsExcludeAreaVisible = !vmd1Configuration.ExcludeWindow.IsEmpty;
            // The overlay still lays out the exclude rectangle, using its default area, even when
            // the rectangle starts hidden.
            rectangleOverlayControlViewModel.UpdateMotionDetectionWindows(vmd1Configuration);
        }

        public IViewModelBase OverlayControlViewModel 
        {
            get { return rectangleOverlayControlViewModel; } 
        }

        public Dictionary<MotionDetectionSensitivity, string> VideoMotionSensitivities
        {
            get { return Get<Dictionary<MotionDetectionSensitivity, string>>(); }
            private set { Set(value); }
        }

        public KeyValuePair<MotionDetectionSensitivity, string> SelectedVideoMotionSensitivity
        {
            get { return Get<KeyValuePair<MotionDetectionSensitivity, string>>(); }
            set { Set(value); }
        }

        public bool IsExcludeAreaVisible
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                rectangleOverlayControlViewModel.ExcludeAreaViewModel.RectangleIsVisible = value;
            }
        }

        public ICommand RemoveSelectedPointCommand { get { return null; } }

        public IVmdConfiguration VmdConfiguration
        {
            get
            {
                var excludeWindow = System.Drawing.Rectangle.Empty;
                // When hidden, the exclude window stays Rectangle.Empty, which the overlay treats
                // as "use the default area" when this configuration is loaded again.
                if (IsExcludeAreaVisible)
                {
                    // The argument order is left, top, height, width, then the overlay's width and
                    // height. This differs from the height-then-width order used when converting
                    // to overlay coordinates.
                    excludeWindow = RectangleMath.TransformToCameraCoordinates(rectangleOverlayControlViewModel.ExcludeAreaViewModel.Left,
                    rectangleOverlayControlViewModel.ExcludeAreaViewModel.Top,
                    rectangleOverlayControlViewModel.ExcludeAreaViewModel.Height,
                    rectangleOverlayControlViewModel.ExcludeAreaViewModel.Width,
                    rectangleOverlayControlViewModel.Width,
                    rectangleOverlayControlViewModel.Height);
                }
                return new Vmd1Configuration(RectangleMath.TransformToCameraCoordinates(rectangleOverlayControlViewModel.IncludeAreaViewModel.Left,
                    rectangleOverlayControlViewModel.IncludeAreaViewModel.Top,
                    rectangleOverlayControlViewModel.IncludeAreaViewModel.Height,
                    rectangleOverlayControlViewModel.IncludeAreaViewModel.Width,
                    rectangleOverlayControlViewModel.Width,
                    rectangleOverlayControlViewModel.Height),
                    excludeWindow, SelectedVideoMotionSensitivity.Key);
            }
        }

        /// <summary>
        /// Custom is offered only when the current setting is already Custom, so a preset
        /// configuration cannot be switched to Custom from this list.
        /// </summary>
        private void PopulateSensitivityList(MotionDetectionSensitivity sensitivity)
        {
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.Low, Resources.MotionSensitivity_Low);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.Medium, Resources.MotionSensitivity_Medium);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.High, Resources.MotionSensitivity_High);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.VeryHigh, Resources.MotionSensitivity_VeryHigh);

            if (sensitivity.Equals(MotionDetectionSensitivity.Custom))
            {
                VideoMotionSensitivities.Add(sensitivity, Resources.MotionSensitivity_Custom);
            }

            // First throws InvalidOperationException if the given sensitivity is not one of the
            // added keys.
            SelectedVideoMotionSensitivity = VideoMotionSensitivities.First(k => k.Key == sensitivity);
        }
    }
}
