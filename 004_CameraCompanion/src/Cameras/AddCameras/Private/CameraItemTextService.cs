/*
 * Builds the tooltip and the starting name of a camera item. Tooltips leave out the port when it
 * is the default HTTP or HTTPS port or when the address is remote. A remote address is itself
 * replaced by a remote-access label. A one-based source number is added only when the device has
 * more than one video source. Names use "site: camera" for internet cameras, or else the serial
 * number, plus a suffix for multi-source devices. Names are cut to 50 characters and trailing
 * spaces are trimmed, so a cut name can end up shorter than 50.
 */
using System;
using System.Globalization;
using Axis.Core.Contracts;

using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Properties;
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal class CameraItemTextService : ICameraItemTextService
    {
        private const string SiteAndCameraNameFormat = "{0}: {1}";
        private const int OneVideoSourceCount = 1;
        private const int MaxCameraNameLength = 50;

        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        public CameraItemTextService(IRemoteAccessInformationService remoteAccessInformationService)
        {
            this.remoteAccessInformationService = remoteAccessInformationService;
        }

        public string GetToolTipText(string address, int port, string serialNumber, string modelName, uint videoSourceIndex, int videoSourceCount)
        {
            // Address, serial number and model must be non-blank and the port must be positive;
            // the name method has no such checks.
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.Requires(port > 0);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(modelName);

            bool isRemoteAddress = remoteAccessInformationService.IsRemoteAddress(address);

            // For example, port 8080 on a local address with one source skips this branch and uses
            // the tooltip that shows the port but no source.
            if (port == 80 || port == 443 || isRemoteAddress)
            {
                string addresssToUse = isRemoteAddress ? Resources.RemoteAccessAddress : address;

                // A count of zero or below is treated like a single source, so no source number is
                // shown.
                if (videoSourceCount <= OneVideoSourceCount)
                {
                    return Resources.AddCamera_CameraItemNoPortNoSourceToolTip.FormatUI(addresssToUse, serialNumber, modelName);
                }

                // One is added to the zero-based index for display, so index 2 on a four-source
                // device shows as source 3.
                return Resources.AddCamera_CameraItemNoPortToolTip.FormatUI(addresssToUse, serialNumber, modelName, videoSourceIndex + 1);
            }

            if (videoSourceCount <= OneVideoSourceCount)
            {
                return Resources.AddCamera_CameraItemNoSourceToolTip.FormatUI(address, port, serialNumber, modelName);
            }

            return Resources.AddCamera_CameraItemToolTip.FormatUI(address, port, serialNumber, modelName, videoSourceIndex + 1);
        }

        public string GetNameText(string? viewAreaName, InternetCameraInfo? internetCameraInfo, uint videoSourceIndex, int videoSourceCount, string serialNumber)
        {
            string name;

            if (internetCameraInfo != null)
            {
                // For example, site "North" and camera "Gate" give "North: Gate", and the
                // video-source values are ignored.
                name = SiteAndCameraNameFormat.FormatUI(internetCameraInfo.SiteName, internetCameraInfo.CameraName);
            }
            else
            {
                // Without a view area name, the suffix is the source number, shown one-based like in
                // the tooltip: index 0 gives "1".
                name = videoSourceCount <= OneVideoSourceCount ? serialNumber : Resources.AddCamera_NameAndPort.FormatUI(serialNumber, viewAreaName ?? (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture));
            }

            if (name.Length > MaxCameraNameLength)
            {
                // TrimEnd runs after the cut, so a name whose 50th character is a space comes back
                // shorter than 50.
                return name.Substring(0, MaxCameraNameLength).TrimEnd();
            }

            return name;
        }
    }
}
