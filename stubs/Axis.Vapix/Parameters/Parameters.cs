// Stand-in for the maker's Axis.Vapix device API: names of device parameters (param.cgi), as
// the program's requests spell them.
namespace Axis.Vapix.Parameters
{
    public static class Brand
    {
        public const string ProdShortName = "Brand.ProdShortName";
        public const string ProdType = "Brand.ProdType";
    }

    public static class Input
    {
        public const string NbrOfInputs = "Input.NbrOfInputs";
    }

    public static class Output
    {
        public const string NbrOfOutputs = "Output.NbrOfOutputs";
        public const string PulseTime = "Output.PulseTime";
    }

    public static partial class IOPort
    {
        public static class I_All
        {
            public const string Usage = "IOPort.I*.Usage";
            public const string Configurable = "IOPort.I*.Configurable";
            public const string Direction = "IOPort.I*.Direction";

            public static class Output
            {
                public const string PulseTime = "IOPort.I*.Output.PulseTime";
            }
        }
    }

    public static partial class Image
    {
        public const string Resolution = "Image.Resolution";

        public static ImageGroup I(int index) => new ImageGroup("Image.I" + index);

        public static class I_All
        {
            public const string Enabled = "Image.I*.Enabled";
            public const string Name = "Image.I*.Name";
        }
    }

    public partial class ImageGroup
    {
        private readonly string name;

        public ImageGroup(string name)
        {
            this.name = name;
        }

        public string Enabled => name + ".Enabled";

        public string Name => name + ".Name";

        public string Rotation => name + ".Appearance.Rotation";
    }

    public static class ImageSource
    {
        public const string NbrOfSources = "ImageSource.NbrOfSources";

        public static ImageSourceGroup I(int index = 0) => new ImageSourceGroup("ImageSource.I" + index);

        public static readonly ImageSourceGroup I_All = new ImageSourceGroup("ImageSource.I*");
    }

    public partial class ImageSourceGroup
    {
        private readonly string name;

        public ImageSourceGroup(string name)
        {
            this.name = name;
            Sensor = new SensorGroup(name + ".Sensor");
        }

        public string CameraTiltOrientation => name + ".CameraTiltOrientation";

        public string CaptureFrequency => name + ".CaptureFrequency";

        public string CaptureMode => name + ".CaptureMode";

        public SensorGroup Sensor { get; }
    }

    public partial class SensorGroup
    {
        private readonly string name;

        public SensorGroup(string name)
        {
            this.name = name;
        }

        public string AspectRatio => name + ".AspectRatio";

        public string CaptureMode => name + ".CaptureMode";
    }

    public static partial class Network
    {
        public static EthGroup eth(int index) => new EthGroup("Network.eth" + index);

        public static readonly EthGroup eth_All = new EthGroup("Network.eth*");

        public static class IPv6
        {
            public const string Enabled = "Network.IPv6.Enabled";
            public const string IPAddress = "Network.IPv6.IPAddress";
            public const string AcceptRA = "Network.IPv6.AcceptRA";
            public const string DHCPv6 = "Network.IPv6.DHCPv6";
        }

        public static class ZeroConf
        {
            public const string IPAddress = "Network.ZeroConf.IPAddress";
        }
    }

    public static partial class PTZ
    {
        public static class Limit
        {
            public const string L5 = "PTZ.Limit.L5";

            public static PtzLimitGroup L(int index) => new PtzLimitGroup("PTZ.Limit.L" + index);
        }
    }

    public partial class PtzLimitGroup
    {
        private readonly string name;

        public PtzLimitGroup(string name)
        {
            this.name = name;
        }

        public string MaxPan => name + ".MaxPan";

        public string MaxTilt => name + ".MaxTilt";

        public string MinPan => name + ".MinPan";

        public string MinTilt => name + ".MinTilt";
    }
}

namespace Axis.Vapix.Parameters.Time
{
    public static partial class Time
    {
        public const string ObtainFromDHCP = "Time.ObtainFromDHCP";
        public const string SyncSource = "Time.SyncSource";
        public const string POSIXTimeZone = "Time.POSIXTimeZone";

        public static class DST
        {
            public const string Enabled = "Time.DST.Enabled";
        }
    }
}

namespace Axis.Vapix.Parameters.Properties
{
    public static class System
    {
        public const string SerialNumber = "Properties.System.SerialNumber";
        public const string HardwareID = "Properties.System.HardwareID";
        public const string Architecture = "Properties.System.Architecture";
        public const string Soc = "Properties.System.Soc";
    }

    public static class Firmware
    {
        public const string Version = "Properties.Firmware.Version";
    }

    public static class EmbeddedDevelopment
    {
        public const string Version = "Properties.EmbeddedDevelopment.Version";

        public static class RuleEngine
        {
            public const string MultiConfiguration = "Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration";
        }
    }

    public static class Image
    {
        public const string NbrOfViews = "Properties.Image.NbrOfViews";
        public const string Resolution = "Properties.Image.Resolution";
        public const string Dewarp = "Properties.Image.Dewarp";
        public const string Format = "Properties.Image.Format";
        public const string Rotation = "Properties.Image.Rotation";

        public static PropertiesImageGroup I(int index) => new PropertiesImageGroup("Properties.Image.I" + index);

        public static class I_All
        {
            public const string Resolution = "Properties.Image.I*.Resolution";
        }
    }

    public static class LightControl
    {
        public const string LightControl_ = "Properties.LightControl.LightControl";
    }

    // not static: it takes the name-alike LocalStorage constant from LocalStorageNames
    public class LocalStorage : LocalStorageNames
    {
        public const string LocalStorage_ = "Properties.LocalStorage.LocalStorage";
    }

    public static class Motion
    {
        public const string VMDLite = "Properties.Motion.VMDLite";
    }

    // not static: it takes the name-alike NetworkShare constant from NetworkShareNames
    public class NetworkShare : NetworkShareNames
    {
        public const string IPV6 = "Properties.NetworkShare.IPV6";
        public const string NetworkShare_ = "Properties.NetworkShare.NetworkShare";
    }

    public static class Sensor
    {
        public const string PIR = "Properties.Sensor.PIR";
    }

    // not static: it takes the name-alike VideoOutputControl constant from VideoOutputControlNames
    public class VideoOutputControl : VideoOutputControlNames
    {
        public const string OutputType = "Properties.VideoOutputControl.OutputType";
        public const string VideoOutputControl_ = "Properties.VideoOutputControl.VideoOutputControl";
    }
}
