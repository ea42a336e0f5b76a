/*
 * Turns parsed overlay settings into the view models the overlay panel binds. Each one is built by
 * IImageSettingViewModelProvider with the parameter changed handler, a localized label and true as
 * the final argument. Date and time format strings are offered as choice lists with readable
 * labels, and the separate date and clock switches are merged into one boolean setting. The
 * overlay parser also reads PredefinedDateFormats for its date default and test, so the list's
 * order and content affect both classes.
 */
using System;
using System.Linq;
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Common.Extensions;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class OverlaySettingsViewModelsProvider : IOverlaySettingsViewModelsProvider
    {
        private readonly IParamImageSettingsChangedHandler paramImageSettingsChangedHandler;
        private readonly IImageSettingViewModelProvider imageSettingViewModelProvider;

        /// <summary>
        /// Each entry uses the %Y, %m and %d tokens for year, month and day, which
        /// ToNiceDateFormatValue rewrites for display. The first entry serves as the parser's
        /// default date format.
        /// </summary>
        public static readonly string[] PredefinedDateFormats =
        {
            "%Y-%m-%d",
            "%m/%d/%Y",
            "%d.%m.%Y"
        };

        public OverlaySettingsViewModelsProvider(IParamImageSettingsChangedHandler paramImageSettingsChangedHandler,
            IImageSettingViewModelProvider imageSettingViewModelProvider)
        {
            this.paramImageSettingsChangedHandler = paramImageSettingsChangedHandler;
            this.imageSettingViewModelProvider = imageSettingViewModelProvider;
        }

        public BoolImageSettingViewModel ProvideShowTextViewModel(OverlaySettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<BoolImageSetting, bool?>(paramImageSettingsChangedHandler,
                    Properties.Resources.OverlaySetting_ShowText, settings.ShowText, true));
        }

        public StringImageSettingViewModel ProvideOverlayTextViewModel(OverlaySettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<StringImageSetting, string>(paramImageSettingsChangedHandler,
                    Properties.Resources.OverlaySetting_OverlayText, settings.OverlayText, true));
        }

        public EnumImageSettingViewModel ProvideDateFormatViewModel(OverlaySettings settings)
        {
            // The free date string is converted to a choice over the three predefined formats with
            // readable labels. Unlike the time format, currentValueAutomaticallyAllowed is false
            // here.
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(paramImageSettingsChangedHandler,
                    Properties.Resources.OverlaySetting_DateFormat, 
                    settings.DateFormat.ToEnumImageSetting(PredefinedDateFormats, ToNiceDateFormatValue, currentValueAutomaticallyAllowed: false),
                    true));
        }

        public EnumImageSettingViewModel ProvideTimeFormatViewModel(OverlaySettings settings)
        {
            // Time format choices come from the setting's own enumeration values, so the list
            // follows what was parsed rather than a fixed table.
            var predefinedTimeFormats = settings.TimeFormat.EnumValues.Select(enumValue => enumValue.Value)
                .ToReadOnlyList();
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(paramImageSettingsChangedHandler,
                    Properties.Resources.OverlaySetting_TimeFormat,
                    settings.TimeFormat.ToEnumImageSetting(predefinedTimeFormats, ToNiceTimeFormatValue, currentValueAutomaticallyAllowed: true),
                    true));
        }

        public BoolImageSettingViewModel ProvideShowDateAndTimeViewModel(OverlaySettings settings)
        {
            // The date and clock switches share one checkbox here through the combined setting.
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<BoolImageSetting, bool?>(paramImageSettingsChangedHandler,
                    Properties.Resources.OverlaySetting_ShowDateAndTime, 
                    new ShowDateAndTimeImageSettings(settings.ShowDate, settings.ShowTime),
                    true));
        }

        private static string ToNiceTimeFormatValue(string timeFormat)
        {
            // Inserts the raw time format into the localized OverlayTimeFormat text through
            // FormatUI.
            return Properties.Resources.OverlayTimeFormat.FormatUI(timeFormat);
        }

        private static string ToNiceDateFormatValue(string dateFormat)
        {
            // Rewrites each token in turn; for example "%d.%m.%Y" becomes "DD.MM.YYYY". Any other
            // text passes through unchanged.
            return dateFormat.Replace("%Y", "YYYY").Replace("%m", "MM").Replace("%d", "DD");
        }
    }
}
