/*
 * Builds an ExposureSettings snapshot from a parameter tree. For each control it gets the path
 * from IExposureParameterPaths and hands the typed read to IImageSettingsParser. Most controls
 * need a single enum, integer or bool read. Max shutter and max gain are first read as integers;
 * when that read is supported, the integers become enum options drawn from the known values inside
 * the reported range. Otherwise they fall back to an enum read, with units stripped from the
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Vapix;
using Axis.Vapix.Param.ParameterDefinitions;
using Parameter = Axis.Core.Contracts.Parameter;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal class ExposureSettingsParser : IImageSettingsGroupParser<ExposureSettings>
    {
        private readonly IImageSettingsParser imageSettingsParser;
        private readonly IExposureParameterPaths parameterPaths;

        public ExposureSettingsParser(IImageSettingsParser imageSettingsParser, IExposureParameterPaths parameterPaths)
        {
            this.imageSettingsParser = imageSettingsParser;
            this.parameterPaths = parameterPaths;
        }

        /// <summary>
        /// The arguments follow the ExposureSettings constructor order. Several parameters share a
        /// type, so swapping two calls here still compiles but puts values into the wrong
        /// properties.
        /// </summary>
        public ExposureSettings Parse(ParameterTree parameterTree, ImageIndex imageIndex, ImageSourceIndex imageSourceIndex, IGroupInfoCache groupInfoCache)
        {
            // Rejects a null tree before any setting is read.
            Parameter.RequiresNotNull(parameterTree);

            return new ExposureSettings(
                ParseFlickerControl(parameterTree, imageSourceIndex),
                ParseBlurNoiseTradeOff(parameterTree, imageSourceIndex),
                ParseMaxShutter(parameterTree, imageSourceIndex),
                ParseMaxGain(parameterTree, imageSourceIndex),
                ParseExposureLevel(parameterTree, imageSourceIndex),
                ParseWideDynamicRange(parameterTree, imageSourceIndex),
                ParseDynamicContrastEnabled(parameterTree, imageSourceIndex),
                ParseDynamicContrastLevel(parameterTree, imageSourceIndex));
        }

        private EnumImageSetting ParseFlickerControl(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            return imageSettingsParser.ParseEnumImageSetting(parameterTree, parameterPaths.GetFlickerControlParameterPath(imageSourceIndex));
        }

        private IntegerImageSetting ParseBlurNoiseTradeOff(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            return imageSettingsParser.ParseIntegerImageSetting(parameterTree, parameterPaths.GetBlurNoisTradeOffParameterPath(imageSourceIndex));
        }

        private EnumImageSetting ParseMaxShutter(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            // Example: if the integer read reports a range of 100 to 20000, the options become
            // 100, 200, 250, 500, 1000, 2000, 4000, 8333, 10000, 16666 and 20000, labelled 1/10000
            // through 1/50.
            return ParseIntegerOrEnumToEnum(parameterTree, parameterPaths.GetMaxShutterParameterPath(imageSourceIndex), 
                m => KnownExposureValues.GetMaxShutterValues(m), KnownExposureValues.ToMaxShutterNiceValue);
        }

        private EnumImageSetting ParseMaxGain(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            // Example: an integer range of 0 to 50 gives options 0, 7, 14, 21, 29, 36, 43 and 50,
            // labelled "0" through "21".
            return ParseIntegerOrEnumToEnum(parameterTree, parameterPaths.GetMaxGainParameterPath(imageSourceIndex),
                m => KnownExposureValues.GetMaxGainValues(m), KnownExposureValues.ToMaxGainNiceValue);
        }

        /// <summary>
        /// Reads the same path at most twice. If the integer read is supported, its range picks the
        /// known values and toNiceValue labels them. Otherwise the path is read again as an enum,
        /// and the caller sees that read's own IsSupported flag.
        /// </summary>
        private EnumImageSetting ParseIntegerOrEnumToEnum(ParameterTree parameterTree, string parameterPath, Func<IntegerImageSetting, IReadOnlyList<int>> getKnownValues, Func<int, string> toNiceValue)
        {
            IntegerImageSetting parsedSetting = imageSettingsParser.ParseIntegerImageSetting(parameterTree, parameterPath);
            if (parsedSetting.IsSupported)
            {
                return parsedSetting.ToEnumImageSetting(getKnownValues(parsedSetting), toNiceValue);
            }

            // Labels reported by the camera keep only their first space-separated word, so "1/30
            // s" becomes "1/30".
            return imageSettingsParser.ParseEnumImageSetting(parameterTree, parameterPath).WithTransformedNiceValues(StripUnit);
        }

        private static string StripUnit(string niceValue)
        {
            // Split returns at least one element for a non-null string, so this gives the text
            // before the first space, or the whole string when it has no space. A null label
            // throws.
            return niceValue.Split(' ').FirstOrDefault();
        }

        private IntegerImageSetting ParseExposureLevel(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            return imageSettingsParser.ParseIntegerImageSetting(parameterTree, parameterPaths.GetExposureLevelParameterPath(imageSourceIndex));
        }

        private EnumImageSetting ParseWideDynamicRange(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            return imageSettingsParser.ParseEnumImageSetting(parameterTree, parameterPaths.GetWideDynamicRangeParameterPath(imageSourceIndex));
        }

        private BoolImageSetting ParseDynamicContrastEnabled(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            return imageSettingsParser.ParseBoolImageSetting(parameterTree, parameterPaths.GetDynamicContrastEnabledParameterPath(imageSourceIndex));
        }

        private IntegerImageSetting ParseDynamicContrastLevel(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            return imageSettingsParser.ParseIntegerImageSetting(parameterTree, parameterPaths.GetDynamicContrastLevelParameterPath(imageSourceIndex));
        }
    }
}
