/*
 * Converts a privacy mask's rectangle between the camera's native pixel coordinates and the
 * coordinates of the on-screen view it is drawn in. UpdateScaling stores the native resolution and
 * the view size, then refreshes X, Y, ScaledWidth and ScaledHeight from the underlying mask
 * setting. ApplyChanges, which UpdateMaskCommand also runs, scales the edited values back to
 * native pixels and writes the result to that setting. The last position written is kept, so the
 * setting's own change notification for it does not trigger a second refresh.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Controls;
    using Microsoft.Expression.Interactivity.Core;

    class MaskPositionViewModel : ViewModelBase
    {
        /// <summary>
        /// A size change smaller than this on both axes counts as no change, so layout passes that
        /// report the same view size do not recompute the bound properties.
        /// </summary>
        const double MinimumSizeChangeForUpdate = 0.0001;

        readonly IMaskImageSettingViewModel maskImageSettingViewModel;
        readonly MaskPosition defaultPositionIfEmpty;

        Resolution nativeResolution;
        double viewWidth;
        double viewHeight;

        /// <summary>
        /// Holds the last position this view model wrote. The setting's change handler compares
        /// against it, so the view model's own write does not round-trip back into X, Y and the
        /// sizes.
        /// </summary>
        MaskPosition newMaskPosition;

        public MaskPositionViewModel(
            BoolImageSettingViewModel isEnabled,
            IMaskImageSettingViewModel maskImageSettingViewModel,
            MaskPosition defaultPositionIfEmpty)
        {
            // Any property change on the enable setting triggers this, so an empty mask receives
            // the default rectangle before it can be shown.
            isEnabled.PropertyChanged += IsEnabled_PropertyChanged;
            this.maskImageSettingViewModel = maskImageSettingViewModel;
            this.defaultPositionIfEmpty = defaultPositionIfEmpty;
            maskImageSettingViewModel.PropertyChanged += MaskImageSettingViewModel_PropertyChanged;

            UpdateMaskCommand = new ActionCommand(ApplyChanges);
        }

        public double X
        {
            get => Get<double>();
            set => Set(value);
        }

        public double Y
        {
            get => Get<double>();
            set => Set(value);
        }

        public double ScaledWidth
        {
            get => Get<double>();
            set => Set(value);
        }

        public double ScaledHeight
        {
            get => Get<double>();
            set => Set(value);
        }

        public ICommand UpdateMaskCommand { get; }

        public void ApplyChanges()
        {
            // For example, with a native width of 1920 and a view width of 640, an X of 100
            // becomes round(100 * 1920 / 640) = 300, and a ScaledWidth of 160 becomes 480.
            newMaskPosition = new MaskPosition(
                ScaleSettingsValueBack(X, nativeResolution.Width, viewWidth),
                ScaleSettingsValueBack(Y, nativeResolution.Height, viewHeight),
                ScaleSettingsValueBack(ScaledWidth, nativeResolution.Width, viewWidth),
                ScaleSettingsValueBack(ScaledHeight, nativeResolution.Height, viewHeight));
            Log.Info($"Setting new mask position {newMaskPosition}.");
            // newMaskPosition must be set before this assignment, because the assignment raises
            // the change notification that is checked against it.
            maskImageSettingViewModel.Value = newMaskPosition;
        }

        public void UpdateScaling(Resolution resolution, double width, double height)
        {
            // Only the view size is compared here; the resolution is stored only when the size has
            // changed.
            if (System.Math.Abs(viewWidth - width) < MinimumSizeChangeForUpdate
                && System.Math.Abs(viewHeight - height) < MinimumSizeChangeForUpdate)
            {
                return;
            }

            nativeResolution = resolution;
            viewWidth = width;
            viewHeight = height;
            RefreshScaledProperties();
        }

        void IsEnabled_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The default is written only when the setting has no position, so an existing
            // rectangle is never overwritten by toggling the flag.
            if (maskImageSettingViewModel.IsEmpty)
            {
                maskImageSettingViewModel.Value = defaultPositionIfEmpty;
            }
        }

        void RefreshScaledProperties() =>
            RefreshScaledProperties(maskImageSettingViewModel);

        void RefreshScaledProperties(IMaskImageSettingViewModel imageSetting)
        {
            X = ScaleSettingsValue(imageSetting.Value.X, nativeResolution.Width, viewWidth);
            Y = ScaleSettingsValue(imageSetting.Value.Y, nativeResolution.Height, viewHeight);
            ScaledWidth = ScaleSettingsValue(imageSetting.Value.Width, nativeResolution.Width, viewWidth);
            ScaledHeight = ScaleSettingsValue(imageSetting.Value.Height, nativeResolution.Height, viewHeight);
        }

        void MaskImageSettingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Values other than this view model's own last write, such as positions loaded from
            // the camera, are rescaled into view coordinates.
            if (e.PropertyName == nameof(IMaskImageSettingViewModel.Value)
                   && !maskImageSettingViewModel.Value.Equals(newMaskPosition))
            {
                RefreshScaledProperties();
            }
        }

        /// <summary>
        /// Math.Round rounds midpoints to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        static int ScaleSettingsValueBack(double scaledValue, double nativeValue, double viewValue) =>
            (int)Math.Round(scaledValue * nativeValue / viewValue);

        /// <summary>
        /// This is the inverse of ScaleSettingsValueBack: 300 * 640 / 1920 gives back 100.
        /// </summary>
        static double ScaleSettingsValue(double valueSetting, double nativeValue, double viewValue) =>
            valueSetting * viewValue / nativeValue;
    }
}
