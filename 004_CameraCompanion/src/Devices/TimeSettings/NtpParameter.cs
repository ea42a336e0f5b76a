/*
 * Carries a device, its product type and an optional custom NTP server for an NTP configuration
 * request.
 */
using Axis.Core.Contracts;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.TimeSettings
{
    public class NtpParameter
    {
        private readonly string customNtpServer;

        public NtpParameter(Device device, ProductType productType, string customNtpServer = null)
        {
            Parameter.RequiresNotNull(device);
            this.customNtpServer = customNtpServer;
            Device = device;
            ProductType = productType;
        }

        public Device Device { get; }
        public ProductType ProductType { get; }

        /// <summary>
        /// Returns true only for a non-blank server. The out value is the stored string even when
        /// the result is false, so it may be null, empty or whitespace.
        /// </summary>
        public bool TryGetCustomNtpServer(out string customServer)
        {
            customServer = customNtpServer;
            return !string.IsNullOrWhiteSpace(customServer);
        }
    }
}
