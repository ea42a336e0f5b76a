/*
 * Maps each exposure control to its parameter path under the sensor of one image source, using the
 * ImageSource path builder. Every getter indexes ImageSource by the integer value of the source
 * index, so paths for different sources differ only in that index. GetAllParameterPaths gathers
 * the same eight paths that the parser later asks for one at a time. When a control is added, both
 * the list and a getter must change, or the parser and the collected list fall out of step.
 */
using System.Collections.Generic;
using Axis.Vapix;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal class ExposureParameterPaths : IExposureParameterPaths
    {
        /// <summary>
        /// Builds a new list on every call, in the same order as the ExposureSettings constructor
        /// arguments. AsReadOnly wraps the list so callers cannot add or remove paths.
        /// </summary>
        public IReadOnlyList<string> GetAllParameterPaths(ImageIndex imageIndex, ImageSourceIndex imageSourceIndex)
        {
            return new List<string>
            {
                GetFlickerControlParameterPath(imageSourceIndex),
                GetBlurNoisTradeOffParameterPath(imageSourceIndex),
                GetMaxShutterParameterPath(imageSourceIndex),
                GetMaxGainParameterPath(imageSourceIndex),
                GetExposureLevelParameterPath(imageSourceIndex),
                GetWideDynamicRangeParameterPath(imageSourceIndex),
                GetDynamicContrastEnabledParameterPath(imageSourceIndex),
                GetDynamicContrastLevelParameterPath(imageSourceIndex)
            }.AsReadOnly();
        }

        public string GetFlickerControlParameterPath(ImageSourceIndex imageSourceIndex)
        {
            // Flicker control is read from the sensor's Exposure parameter, not from a parameter
            // named after flicker.
            return ImageSource.I((int)imageSourceIndex).Sensor.Exposure;
        }

        public string GetBlurNoisTradeOffParameterPath(ImageSourceIndex imageSourceIndex)
        {
            // The blur/noise trade-off is stored in the ExposurePriorityNormal parameter.
            return ImageSource.I((int)imageSourceIndex).Sensor.ExposurePriorityNormal;
        }

        public string GetMaxShutterParameterPath(ImageSourceIndex imageSourceIndex)
        {
            // Max shutter is the MaxExposureTime parameter; the parser reads it as either an
            // integer or an enum.
            return ImageSource.I((int)imageSourceIndex).Sensor.MaxExposureTime;
        }

        public string GetMaxGainParameterPath(ImageSourceIndex imageSourceIndex)
        {
            return ImageSource.I((int)imageSourceIndex).Sensor.MaxGain;
        }

        public string GetExposureLevelParameterPath(ImageSourceIndex imageSourceIndex)
        {
            return ImageSource.I((int)imageSourceIndex).Sensor.ExposureValue;
        }

        public string GetWideDynamicRangeParameterPath(ImageSourceIndex imageSourceIndex)
        {
            // The WDR parameter is parsed as an enum and later turned into a bool.
            return ImageSource.I((int)imageSourceIndex).Sensor.WDR;
        }

        public string GetDynamicContrastEnabledParameterPath(ImageSourceIndex imageSourceIndex)
        {
            return ImageSource.I((int)imageSourceIndex).Sensor.DynamicContrastEnabled;
        }

        public string GetDynamicContrastLevelParameterPath(ImageSourceIndex imageSourceIndex)
        {
            return ImageSource.I((int) imageSourceIndex).Sensor.DynamicContrastLevel;
        }
    }
}
