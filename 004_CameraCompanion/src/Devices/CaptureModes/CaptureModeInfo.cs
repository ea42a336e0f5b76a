using System.Collections.Generic;

namespace CameraCompanion.Devices.CaptureModes
{
    /// <summary>
    /// The capture modes a camera supports and the one it uses now.
    /// </summary>
    internal class CaptureModeInfo
    {
        public CaptureModeInfo(IReadOnlyList<CaptureMode> supportedCaptureModes, CaptureMode currentCaptureMode)
        {
            SupportedCaptureModes = supportedCaptureModes;
            CurrentCaptureMode = currentCaptureMode;
        }

        public IReadOnlyList<CaptureMode> SupportedCaptureModes { get; }

        public CaptureMode CurrentCaptureMode { get; }
    }
}
