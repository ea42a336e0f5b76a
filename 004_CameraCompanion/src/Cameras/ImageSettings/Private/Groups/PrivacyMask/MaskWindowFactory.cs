/*
 * Builds the settings for a new privacy mask window. Each setting takes its camera parameter path
 * from the injected path provider, keyed by image index and mask index, and gets a starting value:
 * the localized new-mask name, enabled, and a rectangle derived from the native resolution.
 * CreateDefaultMaskPosition is public, so view models can compute the same default rectangle for
 * masks that have no position.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    using System;
    using SettingTypes;

    class MaskWindowFactory : IMaskWindowFactory
    {
        /// <summary>
        /// As fractions of the native width and height, the mask starts 37.5% in from the left and
        /// top and spans 25%, which centres it (0.375 + 0.25 / 2 = 0.5).
        /// </summary>
        const double NewMaskPositionRatio = 0.375;
        const double NewMaskSizeRatio = 0.25;

        readonly IPrivacyMaskParameterPaths parameterPaths;

        public MaskWindowFactory(IPrivacyMaskParameterPaths parameterPaths)
        {
            this.parameterPaths = parameterPaths;
        }

        public MaskWindowSettings CreateDefaultMaskWindowSettings(ImageIndex imageIndex,
            MaskIndex maskIndex,
            Resolution nativeResolution)
        {
            var defaultPosition = CreateDefaultMaskPosition(nativeResolution);
            return new MaskWindowSettings(maskIndex,
                CreateNameSetting(imageIndex, maskIndex),
                CreateIsEnabledSetting(imageIndex, maskIndex),
                CreateXPositionSetting(imageIndex, maskIndex, defaultPosition.X),
                CreateYPositionSetting(imageIndex, maskIndex, defaultPosition.Y),
                CreateWidthSetting(imageIndex, maskIndex, defaultPosition.Width),
                CreateHeightSetting(imageIndex, maskIndex, defaultPosition.Height),
                nativeResolution);
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, ties to even. At 1920x1080 this gives X
        /// 720, Y 405, width 480 and height 270.
        /// </summary>
        public MaskPosition CreateDefaultMaskPosition(Resolution nativeResolution) =>
            new MaskPosition(
                Convert.ToInt32(nativeResolution.Width * NewMaskPositionRatio),
                Convert.ToInt32(nativeResolution.Height * NewMaskPositionRatio),
                Convert.ToInt32(nativeResolution.Width * NewMaskSizeRatio),
                Convert.ToInt32(nativeResolution.Height * NewMaskSizeRatio));

        StringImageSetting CreateNameSetting(ImageIndex imageIndex, MaskIndex maskIndex) =>
            new StringImageSetting(isSupported: true,
                parameterPath: parameterPaths.GetNameParameterPath(imageIndex, maskIndex),
                value: Properties.Resources.ImageSettings_NewMask);

        /// <summary>
        /// A new mask starts enabled, and the setting maps true and false to the camera values
        /// "yes" and "no".
        /// </summary>
        BoolImageSetting CreateIsEnabledSetting(ImageIndex imageIndex, MaskIndex maskIndex) =>
            new BoolImageSetting(isSupported: true,
                parameterPath: parameterPaths.GetIsEnabledParameterPath(imageIndex, maskIndex),
                value: true,
                trueValue: "yes",
                falseValue: "no");

        /// <summary>
        /// The position and size settings are all marked as supported and seeded with the matching
        /// field of the default rectangle.
        /// </summary>
        IntegerImageSetting CreateXPositionSetting(ImageIndex imageIndex,
            MaskIndex maskIndex,
            int positionX) =>
            new IntegerImageSetting(true, parameterPaths.GetXPositionParameterPath(imageIndex, maskIndex), positionX);

        IntegerImageSetting CreateYPositionSetting(ImageIndex imageIndex,
            MaskIndex maskIndex,
            int positionY) =>
            new IntegerImageSetting(true, parameterPaths.GetYPositionParameterPath(imageIndex, maskIndex), positionY);

        IntegerImageSetting CreateWidthSetting(
            ImageIndex imageIndex,
            MaskIndex maskIndex,
            int width) =>
            new IntegerImageSetting(true, parameterPaths.GetWidthParameterPath(imageIndex, maskIndex), width);

        IntegerImageSetting CreateHeightSetting(ImageIndex imageIndex,
            MaskIndex maskIndex,
            int height) =>
            new IntegerImageSetting(true, parameterPaths.GetHeightParameterPath(imageIndex, maskIndex), height);
    }
}
