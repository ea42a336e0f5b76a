// Stand-in for the maker's firmware web-service library (legacy API): a firmware version such as
// "10.12.114". Versions made of dot-separated numbers are valid and compare part by part.
namespace Axis.Web.FirmwareLegacy
{
    using System;
    using System.Globalization;
    using System.Linq;

    public partial class FirmwareVersion : IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
    {
        private readonly string version;
        private readonly int[] parts;

        public FirmwareVersion(string version)
        {
            this.version = version ?? string.Empty;
            var split = this.version.Split('.');
            parts = split.Length >= 2 && split.All(p => p.Length > 0 && p.All(char.IsDigit))
                        ? split.Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray()
                        : null;
        }

        public bool IsValidVersion => parts != null;

        public int CompareTo(FirmwareVersion other)
        {
            if (other == null)
            {
                return 1;
            }

            if (parts == null || other.parts == null)
            {
                return string.CompareOrdinal(version, other.version);
            }

            for (int i = 0; i < Math.Max(parts.Length, other.parts.Length); i++)
            {
                int a = i < parts.Length ? parts[i] : 0;
                int b = i < other.parts.Length ? other.parts[i] : 0;
                if (a != b)
                {
                    return a.CompareTo(b);
                }
            }

            return 0;
        }

        public bool Equals(FirmwareVersion other) => other != null && CompareTo(other) == 0;

        public override bool Equals(object obj) => Equals(obj as FirmwareVersion);

        public override int GetHashCode() => parts == null ? version.GetHashCode() : parts.Reverse().SkipWhile(p => p == 0).Aggregate(17, (h, p) => (h * 31) + p);

        public override string ToString() => version;
    }
}
