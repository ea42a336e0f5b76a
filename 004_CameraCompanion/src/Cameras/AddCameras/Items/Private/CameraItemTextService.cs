/*
 * Builds the tooltip and display name for a camera item. Both texts leave out the video source
 * when the device has at most one source, and otherwise show it 1-based.
 */
namespace CameraCompanion.Cameras.AddCameras.Items.Private
{
    using System;
    using System.Globalization;
    using Axis.Core.Contracts;
    using AddCameras.OtherSites;
    using Properties;

    internal class CameraItemTextService : ICameraItemTextService
    {
        private const string SiteAndCameraNameFormat = "{0}: {1}";
        private const int OneVideoSourceCount = 1;
        private const int MaxCameraNameLength = 50;

        public string GetToolTipText(string address, uint port, string serialNumber, string modelName, uint videoSourceIndex, int videoSourceCount)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(modelName);
            // Ports 80 and 443 are left out of the tooltip, and the address is shown alone.
            if (port == 80 || port == 443)
            {
                var portLess = address;
                if (videoSourceCount <= OneVideoSourceCount)
                {
                    return Resources.AddCamera_CameraItemNoPortNoSourceToolTip.FormatUI(portLess, serialNumber, modelName);
                }

                // The index is shown 1-based, so index 0 appears as 1.
                return Resources.AddCamera_CameraItemNoPortToolTip.FormatUI(portLess, serialNumber, modelName, (videoSourceIndex + 1));
            }

            if (videoSourceCount <= OneVideoSourceCount)
            {
                return Resources.AddCamera_CameraItemNoSourceToolTip.FormatUI(address, port, serialNumber, modelName);
            }

            return Resources.AddCamera_CameraItemToolTip.FormatUI(address, port, serialNumber, modelName, (videoSourceIndex + 1));
        }

        public string GetNameText(string viewAreaName, InternetCameraInfo internetCameraInfo, uint videoSourceIndex, int videoSourceCount,
            string serialNumber)
        {
            // A camera from another site is shown as "Site: Camera". Otherwise, a single-source
            // camera is shown by its serial number. A multi-source camera gets its serial number
            // plus the view area name, or the 1-based index when the name is null. For example,
            // serial S1, no view area name, index 2 and count 4 use "3".
            var cameraName = internetCameraInfo == null
                ? videoSourceCount <= OneVideoSourceCount
                    ? serialNumber
                    : Resources.AddCamera_NameAndPort.FormatUI(serialNumber, viewAreaName ?? (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture))
                : SiteAndCameraNameFormat.FormatUI(internetCameraInfo.SiteName, internetCameraInfo.CameraName);
            // Names longer than 50 characters are cut to 50 and trailing spaces are trimmed, so
            // the result can be shorter than 50.
            if (cameraName.Length > MaxCameraNameLength)
            {
                return cameraName.Substring(0, MaxCameraNameLength).TrimEnd();
            }

            return cameraName;
        }
    }
}
