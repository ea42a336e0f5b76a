/*
 * Builds image-setting view models through one injected factory delegate per setting kind: bool,
 * string, enum, integer and mask. Each Provide overload forwards its parameter to the matching
 * delegate. The C# compiler picks the overload from the parameter's static type, so callers must
 * hold a correctly typed ImageSettingViewModelParameter. Whether each call yields a fresh view
 * model depends entirely on the delegate supplied.
 */
using System;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.Setting;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    internal class ImageSettingViewModelProvider : IImageSettingViewModelProvider
    {
        /// <summary>
        /// The delegates are stored as given and not checked for null, so a null one fails only
        /// when its Provide overload is called.
        /// </summary>
        private readonly Func<ImageSettingViewModelParameter<BoolImageSetting, bool?>,
                BoolImageSettingViewModel>
            boolViewModelProvider;

        private readonly Func<ImageSettingViewModelParameter<StringImageSetting, string>,
                StringImageSettingViewModel>
            stringViewModelProvider;

        /// <summary>
        /// The enum view model's constructor also needs an IEnumTranslator, which this delegate
        /// does not take, so whoever builds the delegate must supply the translator.
        /// </summary>
        private readonly Func<ImageSettingViewModelParameter<EnumImageSetting, string>,
                EnumImageSettingViewModel>
            enumViewModelProvider;

        private readonly Func<ImageSettingViewModelParameter<IntegerImageSetting, int?>,
                IntegerImageSettingViewModel>
            integerViewModelProvider;

        private readonly Func<ImageSettingViewModelParameter<MaskImageSetting, MaskPosition>,
                MaskImageSettingViewModel>
            maskViewModelProvider;

        public ImageSettingViewModelProvider(
            Func<ImageSettingViewModelParameter<BoolImageSetting, bool?>,
                BoolImageSettingViewModel>
                boolViewModelProvider,
            Func<ImageSettingViewModelParameter<StringImageSetting, string>,
                StringImageSettingViewModel>
                stringViewModelProvider,
            Func<ImageSettingViewModelParameter<EnumImageSetting, string>,
                EnumImageSettingViewModel>
                enumViewModelProvider,
            Func<ImageSettingViewModelParameter<IntegerImageSetting, int?>,
                IntegerImageSettingViewModel>
                integerViewModelProvider,
            Func<ImageSettingViewModelParameter<MaskImageSetting, MaskPosition>,
                MaskImageSettingViewModel>
                maskViewModelProvider)
        {
            this.boolViewModelProvider = boolViewModelProvider;
            this.stringViewModelProvider = stringViewModelProvider;
            this.enumViewModelProvider = enumViewModelProvider;
            this.integerViewModelProvider = integerViewModelProvider;
            this.maskViewModelProvider = maskViewModelProvider;
        }

        /// <summary>
        /// Each overload only forwards its parameter and returns the delegate's result unchanged;
        /// none of them adds caching or validation.
        /// </summary>
        public BoolImageSettingViewModel Provide(
            ImageSettingViewModelParameter<BoolImageSetting, bool?> parameter) =>
            boolViewModelProvider(parameter);

        public StringImageSettingViewModel Provide(
            ImageSettingViewModelParameter<StringImageSetting, string> parameter) =>
            stringViewModelProvider(parameter);

        public EnumImageSettingViewModel Provide(
            ImageSettingViewModelParameter<EnumImageSetting, string> parameter) =>
            enumViewModelProvider(parameter);

        public IntegerImageSettingViewModel Provide(
            ImageSettingViewModelParameter<IntegerImageSetting, int?> parameter) =>
            integerViewModelProvider(parameter);

        public MaskImageSettingViewModel Provide(
            ImageSettingViewModelParameter<MaskImageSetting, MaskPosition> parameter) =>
            maskViewModelProvider(parameter);
    }
}
