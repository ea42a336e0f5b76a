// Stand-in for the maker's Axis.Vapix parameter names of the root System group (param.cgi).
namespace Axis.Vapix.Parameters
{
    public static class System
    {
        public const string BoaPort = "System.BoaPort";
        public const string CaptureFrequencySet = "System.CaptureFrequencySet";
        public const string CameraOrientationSet = "System.CameraOrientationSet";
        public const string CaptureModeSet = "System.CaptureModeSet";

        public static class BoaGroupPolicy
        {
            public const string admin = "System.BoaGroupPolicy.admin";
            public const string @operator = "System.BoaGroupPolicy.operator";
            public const string viewer = "System.BoaGroupPolicy.viewer";
        }
    }
}
