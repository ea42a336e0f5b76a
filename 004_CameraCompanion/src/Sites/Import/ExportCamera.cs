/*
 * Holds one camera's import details: name, address, port, serial number and video source index,
 * all set in the constructor. Name, address and serial number must not be null or whitespace,
 * while port and index are unsigned and not range-checked, so 0 passes. ToString gives a short
 * summary for logs.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.Import
{
    /// <summary>
    /// This class is used for encapsulating a camera to be imported.
    /// </summary>
    public class ExportCamera
    {
        public ExportCamera(string name, string address, uint port, string serialNumber, uint videoSourceIndex)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Address = address;
            Port = port;
            VideoSourceIndex = videoSourceIndex;
            SerialNumber = serialNumber;
            Name = name;
        }

        public string Address { get; }
        public uint Port { get; }
        public uint VideoSourceIndex { get; }
        public string SerialNumber { get; }
        public string Name { get; private set; }

        public override string ToString()
        {
            // For serial "S1", address "cam", port 80 and index 0 this gives "Export camera -
            // Serial: S1, Address: cam:80, Videosourceindex:0", with no space after the last
            // colon.
            return "Export camera - " +
                   "Serial: " + SerialNumber + ", " +
                   "Address: " + Address + ":" + Port + ", " +
                   "Videosourceindex:" + VideoSourceIndex;
        }
    }
}
