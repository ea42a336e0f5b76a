/*
 * Tests whether a hardware ID's primary part equals the fixed ID "807". It accepts a HardwareId or
 * its string form, and null, empty or whitespace input gives false rather than an exception.
 */
using Telvonex.Firmware.FirmwareInfo;
namespace CameraCompanion.Devices.Private
{
    internal static class HardwareIdExtensions
    {
        private static readonly HardwareId MiniCameraHardwareId = new HardwareId("807");

        public static bool IsMiniCamera(this HardwareId hardwareId)
        {
            return hardwareId != null && hardwareId.IsPrimaryIdEqual(MiniCameraHardwareId);
        }

        public static bool IsMiniCamera(this string hardwareId) => !string.IsNullOrWhiteSpace(hardwareId) && new HardwareId(hardwareId).IsMiniCamera();
    }
}
