/*
 * Holds the fixed details of a camera reached through another site: its serial, the site and
 * camera names, the host name, external address and port it is reached at, which video source it
 * is, and whether it was added from another site.
 */
namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    using Axis.Core.Contracts;

    public class InternetCameraInfo
    {
        public InternetCameraInfo(string serialNumber, string siteName, string cameraName, string hostName, string externalAddress, uint externalPort, uint videoSourceIndex, bool isAddedFromOtherSite = false)
        {
            // Only the serial number, site name and camera name must be non-blank. Host name and
            // external address are stored unchecked and may be null or empty.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(siteName);
            Parameter.RequiresNotNullOrWhiteSpace(cameraName);
            
            this.SerialNumber = serialNumber;
            this.SiteName = siteName;
            this.CameraName = cameraName;
            this.HostName = hostName;
            this.ExternalAddress = externalAddress;
            this.ExternalPort = externalPort;
            this.VideoSourceIndex = videoSourceIndex;
            this.IsAddedFromOtherSite = isAddedFromOtherSite;
        }

        public string SerialNumber { get; }

        public string SiteName { get; }

        public string CameraName { get; }

        public string HostName { get; }

        public string ExternalAddress { get; }

        public uint ExternalPort { get; }

        public uint VideoSourceIndex { get; }

        public bool IsAddedFromOtherSite { get; }
    }
}
