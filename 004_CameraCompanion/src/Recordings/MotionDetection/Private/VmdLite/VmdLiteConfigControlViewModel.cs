/*
 * Shows a VMD Lite configuration in the rectangle overlay and reads the edited areas back from it.
 * The constructor turns the detection area and the first exclude area into Rects and pushes both
 * to the overlay. VmdConfiguration then rebuilds a configuration from the overlay's current
 * rectangles on every read.
 */
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.MotionDetection.Private.VmdLite.RectangleOverlay;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    internal class VmdLiteConfigControlViewModel : ViewModelBase, IVmdLiteConfigControlViewModel
    {
        private readonly IRectOverlayControlViewModel _rectOverlayControlViewModel;

        public VmdLiteConfigControlViewModel(VmdLiteConfiguration vmdLiteConfiguration, IRectOverlayControlViewModel rectOverlayControlViewModel)
        {
            VmdLiteConfiguration = vmdLiteConfiguration;
            _rectOverlayControlViewModel = rectOverlayControlViewModel;
            ExcludeArea = VmdLiteRectangleHelper.GetVmdLiteExcludeAreaAsRect(VmdLiteConfiguration.ExcludeAreas);
            IncludeArea = VmdLiteRectangleHelper.GetVmdLiteAreaAsRect(vmdLiteConfiguration.DetectionArea);
            // Must run after the overlay field is assigned, because the visibility setter writes
            // to the overlay's exclude-area view model. Rect.Empty means there is no exclude area.
            UpdateExcludeAreaVisibility();
            rectOverlayControlViewModel.UpdateMotionDetectionWindows(IncludeArea, ExcludeArea);
        }

        public IViewModelBase OverlayControlViewModel => _rectOverlayControlViewModel;

        public IVmdConfiguration VmdConfiguration => VmdLiteRectangleHelper.AddRectOverlayViewModeltoVmdLiteConfiguration(VmdLiteConfiguration, _rectOverlayControlViewModel);

        public System.Windows.Input.ICommand RemoveSelectedPointCommand => null;

        public bool IsExcludeAreaVisible
        {
            get => Get<bool>();
            set
            {
                // The overlay's flag, not this property, decides whether VmdConfiguration includes
                // an exclude area, so the flag is written first.
                _rectOverlayControlViewModel.ExcludeAreaViewModel.RectangleIsVisible = value;
                Set(value);
            }
        }

        private Rect IncludeArea { get; }

        private Rect ExcludeArea { get; }

        private VmdLiteConfiguration VmdLiteConfiguration { get; }

        private void UpdateExcludeAreaVisibility()
        {
            IsExcludeAreaVisible = (ExcludeArea != Rect.Empty);
        }
    }
}
