// Stand-in for the maker's firmware web-service library (legacy API): order operators of a firmware
// version (a null version is lower than any version).
namespace Axis.Web.FirmwareLegacy
{
    public partial class FirmwareVersion
    {
        public static bool operator <(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) < 0;

        public static bool operator >(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) > 0;

        public static bool operator <=(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) <= 0;

        public static bool operator >=(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) >= 0;

        private static int Compare(FirmwareVersion left, FirmwareVersion right)
            => left is null ? (right is null ? 0 : -1) : left.CompareTo(right);
    }
}
