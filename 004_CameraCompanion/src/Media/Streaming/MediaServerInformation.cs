/*
 * Immutable holder of the serial number, network credentials and video source index that identify
 * one media source.
 */
using System.Net;
using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Media.Streaming
{
    public class MediaServerInformation
    {
        public MediaServerInformation(string serialNumber, NetworkCredential credentials, uint videoSourceIndex)
        {
            // Credentials and serial number are checked before anything is assigned; the index is
            // unsigned, so it cannot be negative.
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNull(serialNumber);

            SerialNumber = serialNumber;
            Credentials = credentials;
            VideoSourceIndex = videoSourceIndex;
        }

        public string SerialNumber { get; }

        public NetworkCredential Credentials { get; }

        public uint VideoSourceIndex { get; }
    }
}
