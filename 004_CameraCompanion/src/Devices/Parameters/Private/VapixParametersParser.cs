/*
 * Reads a device's VAPIX parameter collection to decide how many video sources it exposes, and
 * whether those are views on one sensor or separate ports. IsMultipleViewDevice first excludes
 * HDMI-capture devices that are not ARTPEC-6, and devices on unsupported firmware that are not
 * fisheye. It then counts the enabled views. GetSourceCount returns the view count for multi-view
 * devices and the image-source count otherwise, and IsMultiplePortDevice tests whether that count
 * is above one. Parse failures are logged and fall back to one view or to a null count.
 */
using System;
using System.Collections.Specialized;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Chipset;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Settings;

namespace CameraCompanion.Devices.Parameters.Private
{
    internal class VapixParametersParser : IVapixParametersParser
    {
        private const string Yes = "yes";

        private readonly IConfigureHdmiSetting configureHdmiSetting;

        public VapixParametersParser(IConfigureHdmiSetting configureHdmiSetting)
        {
            this.configureHdmiSetting = configureHdmiSetting;
        }

        public bool IsMultipleViewDevice(NameValueCollection parameters)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            // The HDMI exclusion applies only when the device reports the video output control
            // parameter and the HDMI setting is on. ArtPec6 devices are still counted by views.
            if (IsHdmiCaptureModeSupported(parameters) && !ArtPecIdentifier.IsArtPec6(parameters))
            {
                return false;
            }

            if (IsOldFirmwareAndNotFisheye(parameters))
            {
                return false;
            }

            return GetNumberOfActiveViews(parameters) > 1;
        }

        public bool IsMultiplePortDevice(NameValueCollection parameters)
        {
            // A null count compares false against 1, so an unparsable source count means a
            // single-port device.
            return GetSourceCount(parameters) > 1;
        }

        public int? GetSourceCount(NameValueCollection parameters)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            if (!IsMultipleViewDevice(parameters))
            {
                return GetVideoSourceCount(parameters);
            }

            return ParseNbrOfViews(parameters);
        }

        public bool IsFisheyeCamera(NameValueCollection parameters)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            var cameraTiltOrientation = parameters[ImageSource.I(0).CameraTiltOrientation];
            var dewarp = parameters[Axis.Vapix.Parameters.Properties.Image.Dewarp];

            // Both the tilt orientation of source 0 and the dewarp parameter must be present and
            // non-empty.
            return !string.IsNullOrEmpty(cameraTiltOrientation) && !string.IsNullOrEmpty(dewarp);
        }

        public int? GetVideoSourceCount(NameValueCollection parameters)
        {
            if (!int.TryParse(parameters[ImageSource.NbrOfSources], out var videoSourceCount))
            {
                Log.Error("Could not parse parameter: {0}", ImageSource.NbrOfSources);
                return null;
            }

            // Zero or a negative count is rejected the same way as unparsable text.
            if (videoSourceCount <= 0)
            {
                Log.Error("Invalid video source count: {0}", ImageSource.NbrOfSources);
                return null;
            }

            return videoSourceCount;
        }

        private static int? GetNumberOfActiveViews(NameValueCollection parameters)
        {
            var nbrOfViews = ParseNbrOfViews(parameters);
            // View 0 is always counted as enabled, and the loop checks views 1 to n-1 for an
            // exact, case-sensitive "yes". For example, NbrOfViews=4 with views 1 and 3 set to
            // "yes" gives 3.
            var numberOfEnabledViews = 1;
            for (var index = 1; index < nbrOfViews; index++)
            {
                if (parameters[Image.I(index).Enabled] == Yes)
                {
                    numberOfEnabledViews++;
                }
            }

            return numberOfEnabledViews;
        }

        private static int ParseNbrOfViews(NameValueCollection parameters)
        {
            if (IsOldFirmwareAndNotFisheye(parameters))
            {
                // Unsupported firmware without a tilt orientation is treated as a single view, and
                // NbrOfViews is never read.
                return 1;
            }

            if (!int.TryParse(parameters[Axis.Vapix.Parameters.Properties.Image.NbrOfViews], out var nbrOfViews))
            {
                Log.Error("Could not parse parameter: {0}", Axis.Vapix.Parameters.Properties.Image.NbrOfViews);
                return 1;
            }

            return nbrOfViews;
        }

        private bool IsHdmiCaptureModeSupported(NameValueCollection parameters)
        {
            return parameters[Axis.Vapix.Parameters.Properties.VideoOutputControl.VideoOutputControl] != null
                   && configureHdmiSetting.Value;
        }

        private static bool IsOldFirmwareAndNotFisheye(NameValueCollection parameters)
        {
            var firmwareVersion = parameters[Axis.Vapix.Parameters.Properties.Firmware.Version];
            var productType = ProductTypeParser.Parse(parameters[Brand.ProdType]);
            // A blank tilt orientation alone counts as not fisheye here. This is a looser test
            // than IsFisheyeCamera, which also requires the dewarp parameter.
            var tiltOrientation = parameters[ImageSource.I(0).CameraTiltOrientation];

            return SupportedFirmwareVersionChecker.IsSupported(firmwareVersion, productType) == FirmwareVersionStatus.NotSupported
                   && string.IsNullOrWhiteSpace(tiltOrientation);
        }
    }
}
