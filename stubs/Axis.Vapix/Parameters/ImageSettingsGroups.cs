// Stand-in for the maker's Axis.Vapix device API: names of the image setting parameters (appearance, sensor,
// exposure, video, day and night, PTZ IR cut filter) as the image settings dialog spells them.
namespace Axis.Vapix.Parameters
{
    public partial class ImageGroup
    {
        public AppearanceGroup Appearance => new AppearanceGroup(name + ".Appearance");
    }

    public class AppearanceGroup
    {
        private readonly string name;

        public AppearanceGroup(string name)
        {
            this.name = name;
        }

        public string Rotation => name + ".Rotation";

        public string Resolution => name + ".Resolution";
    }

    public partial class ImageSourceGroup
    {
        public ImageSourceVideoGroup Video => new ImageSourceVideoGroup(name + ".Video");

        public DayNightGroup DayNight => new DayNightGroup(name + ".DayNight");
    }

    public class ImageSourceVideoGroup
    {
        private readonly string name;

        public ImageSourceVideoGroup(string name)
        {
            this.name = name;
        }

        public string Saturation => name + ".Saturation";

        public string Contrast => name + ".Contrast";

        public string Brightness => name + ".Brightness";

        public string Sharpness => name + ".Sharpness";
    }

    public class DayNightGroup
    {
        private readonly string name;

        public DayNightGroup(string name)
        {
            this.name = name;
        }

        public string IrCutFilter => name + ".IrCutFilter";

        public string ShiftLevel => name + ".ShiftLevel";
    }

    public partial class SensorGroup
    {
        public string ColorLevel => name + ".ColorLevel";

        public string Contrast => name + ".Contrast";

        public string Brightness => name + ".Brightness";

        public string Sharpness => name + ".Sharpness";

        public string WhiteBalance => name + ".WhiteBalance";

        public string Exposure => name + ".Exposure";

        public string ExposurePriorityNormal => name + ".ExposurePriorityNormal";

        public string MaxExposureTime => name + ".MaxExposureTime";

        public string MaxGain => name + ".MaxGain";

        public string ExposureValue => name + ".ExposureValue";

        public string WDR => name + ".WDR";

        public string DynamicContrastEnabled => name + ".DynamicContrastEnabled";

        public string DynamicContrastLevel => name + ".DynamicContrastLevel";
    }

    public static partial class PTZ
    {
        public static class Various
        {
            public static PtzVariousGroup V(int index) => new PtzVariousGroup("PTZ.Various.V" + index);
        }
    }

    public class PtzVariousGroup
    {
        private readonly string name;

        public PtzVariousGroup(string name)
        {
            this.name = name;
        }

        public string IrCutFilter => name + ".IrCutFilter";
    }
}
