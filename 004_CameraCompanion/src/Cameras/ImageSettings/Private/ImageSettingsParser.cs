/*
 * Builds typed image setting objects from a parameter tree. Each method requires a non-null tree
 * and a path that is not null or white space. It looks up the parameter whose full name matches
 * the path exactly. If that parameter has the expected type, the method returns a supported
 * setting carrying its value and, where the type has them, its limits, true/false values or enum
 * choices; otherwise it returns a setting marked unsupported with null data. The string variants
 * can also replace a value with a default or URL-decode it.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Param.ParameterDefinitions;
using Parameter = Axis.Vapix.Param.ParameterDefinitions.Parameter;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Common.Extensions;
using System;
using System.Linq;
using System.Web;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ImageSettingsParser : IImageSettingsParser
    {
        /// <summary>
        /// These name the supported flag passed as the first constructor argument.
        /// </summary>
        private const bool Supported = true;
        private const bool NotSupported = false;

        public IntegerImageSetting ParseIntegerImageSetting(ParameterTree parameterTree, string parameterPath)
        {
            parameterTree.RequiresNotNull(nameof(parameterTree));
            parameterPath.RequiresNotNullOrWhiteSpace(nameof(parameterPath));

            // A parameter of another type, or no match at all, gives a setting marked unsupported
            // with null value and limits.
            if (GetParameter(parameterTree, parameterPath) is IntegerParameter parameter)
            {
                return new IntegerImageSetting(Supported, parameterPath, parameter.Value, parameter.MinValue, parameter.MaxValue);
            }
            return new IntegerImageSetting(NotSupported, parameterPath, null, null, null);
        }

        public StringImageSetting ParseStringImageSetting(ParameterTree parameterTree, string parameterPath)
        {
            parameterTree.RequiresNotNull(nameof(parameterTree));
            parameterPath.RequiresNotNullOrWhiteSpace(nameof(parameterPath));

            if (GetParameter(parameterTree, parameterPath) is StringParameter parameter)
            {
                return new StringImageSetting(Supported, parameterPath, parameter.Value);
            }
            return new StringImageSetting(NotSupported, parameterPath, null);
        }

        /// <summary>
        /// defaultValuePredicate is not null-checked and is called with the camera's value; when it
        /// returns true, defaultValue replaces that value.
        /// </summary>
        public StringImageSetting ParseStringImageSetting(ParameterTree parameterTree, string parameterPath, Predicate<string> defaultValuePredicate, string defaultValue)
        {
            parameterTree.RequiresNotNull(nameof(parameterTree));
            parameterPath.RequiresNotNullOrWhiteSpace(nameof(parameterPath));

            if (GetParameter(parameterTree, parameterPath) is StringParameter parameter)
            {
                string value = defaultValuePredicate(parameter.Value) ? defaultValue : parameter.Value;
                return new StringImageSetting(Supported, parameterPath, value);
            }
            return new StringImageSetting(NotSupported, parameterPath, null);
        }

        public StringImageSetting ParseUrlStringImageSetting(ParameterTree parameterTree, string parameterPath)
        {
            parameterTree.RequiresNotNull(nameof(parameterTree));
            parameterPath.RequiresNotNullOrWhiteSpace(nameof(parameterPath));

            if (GetParameter(parameterTree, parameterPath) is StringParameter parameter)
            {
                // The stored value is URL-decoded, so for example a%20b becomes "a b" and a plus
                // sign becomes a space.
                return new StringImageSetting(Supported, parameterPath, HttpUtility.UrlDecode(parameter.Value));
            }
            return new StringImageSetting(NotSupported, parameterPath, null);
        }

        public BoolImageSetting ParseBoolImageSetting(ParameterTree parameterTree, string parameterPath)
        {
            parameterTree.RequiresNotNull(nameof(parameterTree));
            parameterPath.RequiresNotNullOrWhiteSpace(nameof(parameterPath));

            if (GetParameter(parameterTree, parameterPath) is BoolParameter parameter)
            {
                return new BoolImageSetting(Supported, parameterPath, parameter.Value, parameter.TrueValue, parameter.FalseValue);
            }
            return new BoolImageSetting(NotSupported, parameterPath, null, null, null);
        }

        public EnumImageSetting ParseEnumImageSetting(ParameterTree parameterTree, string parameterPath)
        {
            parameterTree.RequiresNotNull(nameof(parameterTree));
            parameterPath.RequiresNotNullOrWhiteSpace(nameof(parameterPath));

            if (GetParameter(parameterTree, parameterPath) is EnumParameter parameter)
            {
                // Each ValueList key/value pair becomes an EnumImageSettingValue, kept in list
                // order.
                return new EnumImageSetting(
                    Supported,
                    parameterPath,
                    ((StringParameter)parameter).Value,
                    parameter.ValueList.Select(kvp => new EnumImageSettingValue(kvp.Key, kvp.Value)).ToReadOnlyList());
            }
            return new EnumImageSetting(NotSupported, parameterPath, null, null);
        }

        private static Parameter GetParameter(ParameterTree parameterTree, string parameterPath)
        {
            // Of the parameters that Parameters returns, only one whose FullName equals the path
            // exactly is taken. The first such match wins, and no match gives null.
            return parameterTree.Parameters(parameterPath).FirstOrDefault(param => param.FullName == parameterPath);
        }
    }
}
