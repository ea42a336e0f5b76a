namespace Telvonex.Firmware.FirmwareInfo.Private
{
    /// <summary>
    /// Data size helper.
    /// </summary>
    internal static class DataSize
    {
        /// <summary>
        /// Number of bytes in a megabyte
        /// </summary>
        public const int Megabyte = 1024 * 1024;
    }
}
