/*
 * Turns the parameter at a path in a parameter tree into a typed setting: integer, string, bool or
 * enum.
 */
using System;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Axis.Vapix.Param.ParameterDefinitions;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsParser
    {
        IntegerImageSetting ParseIntegerImageSetting(ParameterTree parameterTree, string parameterPath);
        StringImageSetting ParseStringImageSetting(ParameterTree parameterTree, string parameterPath);
        /// <summary>
        /// This overload adds a predicate over string values and a default value alongside the
        /// path.
        /// </summary>
        StringImageSetting ParseStringImageSetting(ParameterTree parameterTree, string parameterPath, Predicate<string> defaultValuePredicate, string defaultValue);
        /// <summary>
        /// Parses a URL string setting, which comes back as the same StringImageSetting type as
        /// plain text.
        /// </summary>
        StringImageSetting ParseUrlStringImageSetting(ParameterTree parameterTree, string parameterPath);
        BoolImageSetting ParseBoolImageSetting(ParameterTree parameterTree, string parameterPath);
        EnumImageSetting ParseEnumImageSetting(ParameterTree parameterTree, string parameterPath);
    }
}
