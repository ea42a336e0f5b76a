/*
 * Width and height parsed from text of the form WIDTHxHEIGHT.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal class Resolution
    {
        private const char WidthHeightSeparator = 'x';

        internal Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Example: 1920x1080 gives 2073600; the product is computed as an int.
        /// </summary>
        public int NumberOfPixels => Width * Height;
        public int Width { get; }
        public int Height { get; }

        public static bool TryParse(string resolutionString, out Resolution resolution)
        {
            // 1920x1080 splits into 1920 and 1080. An upper-case X, extra parts or non-numeric
            // parts make the parse fail, and a null string throws.
            var parameter = resolutionString.Split(WidthHeightSeparator);
            if (parameter.Length == 2 &&
                int.TryParse(parameter[0], out var parsedWidth) &&
                int.TryParse(parameter[1], out var parsedHeight))
            {
                resolution = new Resolution(parsedWidth, parsedHeight);
                return true;
            }

            // On failure the out value is a 0x0 resolution, not null.
            resolution = new Resolution(0, 0);
            return false;
        }
    }
}
