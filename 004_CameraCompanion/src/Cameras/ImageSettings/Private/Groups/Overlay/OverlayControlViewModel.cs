/*
 * View model for the overlay settings group. The constructor asks the provider for five setting
 * view models built from the parsed ImageSettings held by the base class. It pairs show-text with
 * the overlay text and show-date-and-time with the date format. It then starts writing the overlay
 * defaults to the camera and attaches validation to the overlay text.
 */
using System;
using Axis.Core.Logging;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Properties;
using static System.FormattableString;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class OverlayControlViewModel : ImageSettingsGroupViewModelBase<OverlaySettings>
    {
        public OverlayControlViewModel(ImageSettingsGroupParameters groupParameters, OverlaySettingsParser parser,
            IOverlaySettingsViewModelsProvider viewModelsProvider, IDefaultOverlaySettingsApplier defaultOverlaySettingsApplier) : base(
            groupParameters, parser)
        {
            ShowText = viewModelsProvider.ProvideShowTextViewModel(ImageSettings);
            OverlayText = viewModelsProvider.ProvideOverlayTextViewModel(ImageSettings);
            ShowDateAndTime = viewModelsProvider.ProvideShowDateAndTimeViewModel(ImageSettings);
            DateFormat = viewModelsProvider.ProvideDateFormatViewModel(ImageSettings);
            TimeFormat = viewModelsProvider.ProvideTimeFormatViewModel(ImageSettings);

            ShowText.BindAdditionalImageSetting(OverlayText);
            ShowDateAndTime.BindAdditionalImageSetting(DateFormat);

            // Not awaited, so the constructor returns before the write finishes; the task is
            // handed to FailOnFaulted instead of being dropped.
            defaultOverlaySettingsApplier.ApplyDefaultOverlaySettingsAsync(ImageSettings.CustomDateFormatEnabled, ImageSettings.BackgroundColor).FailOnFaulted();

            // The validation rule runs only while ShowText is exactly true; a null value counts as
            // off.
            OverlayText.RegisterValueValidators(() => ShowText.Value == true, new OverlayValidationRule());
        }

        public override string Name => Resources.ImageSettings_Overlay;
        public override ImageSettingsGroup ImageSettingsGroup => ImageSettingsGroup.Overlay;
        public BoolImageSettingViewModel ShowText { get; }
        public StringImageSettingViewModel OverlayText { get; }
        public BoolImageSettingViewModel ShowDateAndTime { get; }
        public EnumImageSettingViewModel DateFormat { get; }
        public EnumImageSettingViewModel TimeFormat { get; }
    }
}
