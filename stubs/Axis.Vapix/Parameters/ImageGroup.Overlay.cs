// Stand-in for the maker's Axis.Vapix parameter names: the text overlay and privacy mask window
// parameters of an image channel, and the date and time formats of the image group.
namespace Axis.Vapix.Parameters
{
    public static partial class Image
    {
        public const string OwnDateFormatEnabled = "Image.OwnDateFormatEnabled";

        public const string OwnDateFormat = "Image.OwnDateFormat";

        public const string TimeFormat = "Image.TimeFormat";
    }

    public partial class ImageGroup
    {
        public ImageTextGroup Text => new ImageTextGroup(name + ".Text");

        public ImageOverlayGroup Overlay => new ImageOverlayGroup(name + ".Overlay");
    }

    public class ImageTextGroup
    {
        private readonly string name;

        public ImageTextGroup(string name)
        {
            this.name = name;
        }

        public string TextEnabled => name + ".TextEnabled";

        public string String => name + ".String";

        public string DateEnabled => name + ".DateEnabled";

        public string ClockEnabled => name + ".ClockEnabled";

        public string BGColor => name + ".BGColor";
    }

    public class ImageOverlayGroup
    {
        public ImageOverlayGroup(string name)
        {
            MaskWindows = new MaskWindowsGroup(name + ".MaskWindows");
        }

        public MaskWindowsGroup MaskWindows { get; }
    }

    public class MaskWindowsGroup
    {
        private readonly string name;

        public MaskWindowsGroup(string name)
        {
            this.name = name;
            M_All = new MaskWindowGroup(name + ".M*");
        }

        public string Color => name + ".Color";

        /// <summary>The same parameter of every mask window (a wildcard path).</summary>
        public MaskWindowGroup M_All { get; }

        public MaskWindowGroup M(int index) => new MaskWindowGroup(name + ".M" + index);
    }

    public class MaskWindowGroup
    {
        private readonly string name;

        public MaskWindowGroup(string name)
        {
            this.name = name;
        }

        public string Enabled => name + ".Enabled";

        public string Name => name + ".Name";

        public string Width => name + ".Width";

        public string Height => name + ".Height";

        public string XPos => name + ".XPos";

        public string YPos => name + ".YPos";
    }
}
