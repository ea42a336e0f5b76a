/*
 * Turns a resolution string into a Resolution: numeric "WxH" becomes a plain Resolution, four
 * known names become NamedResolution with fixed sizes, and anything else keeps its text in a 0x0
 * NamedUnknownResolution.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    using System;

    public static class VideoResolutionConverter
    {
        private const int WidthInQCif = 160;
        private const int HeightInQCif = 120;
        private const int WidthInCif = 320;
        private const int HeightInCif = 240;
        private const int WidthIn4Cif = 720;
        private const int HeightIn4Cif = 540;
        private const int WidthInD1 = 800;
        private const int HeightInD1 = 600;

        private const string ResolutionQCifName = "QCIF";
        private const string ResolutionCifName = "CIF";
        private const string Resolution4CifName = "4CIF";
        private const string ResolutionD1Name = "D1";

        private const char WidthHeightSeparator = 'x';

        public static Resolution ParseResolution(
            string resolution,
            AspectRatio nativeAspectRatio = AspectRatio.Unknown)
        {
            // Blank or null input gives a fresh 0x0 Resolution, not a named one.
            if (string.IsNullOrWhiteSpace(resolution))
            {
                return Resolution.UnknownResolution;
            }

            var parts = resolution.Split(new[] { WidthHeightSeparator });
            // Needs exactly two parts that both parse as int: "1280x720" gives 1280x720, while
            // "1280X720" does not split and, matching no name, ends as
            // NamedUnknownResolution("1280X720").
            if (parts.Length == 2
                && int.TryParse(parts[0], out var width)
                && int.TryParse(parts[1], out var height))
            {
                return new Resolution(width, height, nativeAspectRatio);
            }

            // Names match case-insensitively but the constant spelling is stored, so "cif" becomes
            // "CIF" at 320x240.
            if (resolution.Equals(ResolutionQCifName, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthInQCif, HeightInQCif, ResolutionQCifName);
            }

            if (resolution.Equals(ResolutionCifName, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthInCif, HeightInCif, ResolutionCifName);
            }

            if (resolution.Equals(Resolution4CifName, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthIn4Cif, HeightIn4Cif, Resolution4CifName);
            }

            if (resolution.Equals(ResolutionD1Name, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthInD1, HeightInD1, ResolutionD1Name);
            }

            // Input that fails the numeric parse and matches no name, such as "axb", lands here.
            return new NamedUnknownResolution(resolution);
        }
    }
}
