// Stand-in for the maker's firmware web-service library: the firmware version type of its current
// API. It parses and compares like the legacy API's version, so it reuses that one.
namespace Axis.Web.Firmware
{
    public class FirmwareVersion : FirmwareLegacy.FirmwareVersion
    {
        public FirmwareVersion(string version)
            : base(version)
        {
        }
    }
}
