using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.HdmiCaptureMode
{
    /// <summary>
    /// Firmware versions from which device features are supported.
    /// </summary>
    internal static class FirmwareVersionSupport
    {
        /// <summary>
        /// Older firmware is never switched to HDMI capture mode (the limit CaptureModeInstallation also uses).
        /// </summary>
        public static readonly FirmwareVersion MinimumVersionForHdmiCaptureMode = new FirmwareVersion("6.15");
    }
}
