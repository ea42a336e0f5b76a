/*
 * Export record for a camera or door station. It adds the video source index and the first linked
 * RVP serial number to the common device fields and to the camera's export line.
 */
using System.Globalization;
using Axis.Core.Contracts;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Sites.Export
{
    public class ExportCamera : ExportDevice
    {
        public ExportCamera(string address, uint port, string serialNumber, string name, uint videoSourceIndex, string rvpSerialNumber, ProductType productType)
            : base(address, port, serialNumber, name, productType)
        {
            // Every other product type is rejected here, so the line built below always starts
            // with the camera prefix.
            Parameter.Requires(productType == ProductType.Camera || productType == ProductType.DoorStation);
            VideoSourceIndex = videoSourceIndex;
            RvpSerialNumber = rvpSerialNumber;
        }

        public uint VideoSourceIndex { get; }
        public string RvpSerialNumber { get; }

        public override string GetConfigurationString()
        {
            // Example: address cam1, port 80, source 0, serial S1, name Lobby and no link give
            // Camera;cam1:80;0;S1;Lobby;No RVP link.
            return string.Format(CultureInfo.InvariantCulture, string.Format("{0};{1}:{2};{3};{4};{5};{6}", 
                ExportSiteFileConstants.CameraLineFirstPart, Address, Port, VideoSourceIndex, SerialNumber, Name,  RvpSerialNumber));
        }
    }
}
