/*
 * A view model for image settings chosen from a fixed list of values. The constructor asks the
 * translator for display values for the setting's raw enum values, then decides whether the
 * "manual" option is offered.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using CameraCompanion.Cameras.ImageSettings.Private.Translation;
using Common.Extensions;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    internal class EnumImageSettingViewModel : ImageSettingViewModel<EnumImageSetting, string>
    {
        private const string ManualEnumValue = "manual";

        public EnumImageSettingViewModel(
            ImageSettingViewModelParameter<EnumImageSetting, string> parameters,
            IEnumTranslator enumTranslator)
            : base(parameters)
        {
            var name = parameters.Name;
            var imageSetting = parameters.ImageSetting;
            var enumValues = enumTranslator.GetTranslatedEnumImageSettingValues(
                name, imageSetting.EnumValues);

            // "manual" is offered only if the setting is already in that state. Example: current
            // value "auto" with values {auto, manual} gives the list {auto}, while current value
            // "manual" keeps both.
            EnumValues = imageSetting.Value == ManualEnumValue
                ? enumValues
                : enumValues
                    .Where(enumValue => enumValue.Value != ManualEnumValue)
                    .ToReadOnlyList();
        }

        public IReadOnlyList<EnumImageSettingValue> EnumValues { get; }
    }
}
