/*
 * Fixed export-line text: the device-kind prefixes and the placeholder used for a camera with no
 * RVP link.
 */
namespace CameraCompanion.Sites.Export
{
    public static class ExportSiteFileConstants
    {
        public static string CameraLineFirstPart => "Camera"; 
        public static string RecorderLineFirstPart => "Recorder";
        public static string NoRvpLinkForCamera => "No RVP link";
    }
}
