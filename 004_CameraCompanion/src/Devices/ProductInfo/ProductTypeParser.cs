using System;

namespace CameraCompanion.Devices.ProductInfo
{
    public static class ProductTypeParser
    {
        /// <summary>
        /// Maps a ProdType string to ProductType; blank and unrecognised values both become Camera.
        /// </summary>
        public static ProductType Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // Without the device specific information ProductType will not be given,
                // so return Camera as default.
                return ProductType.Camera;
            }

            // Door stations need an exact, case-insensitive match, while any value containing
            // "RECORDER" counts as a recorder.
            if (value.EqualsIgnoreCase("Network Video Door Station"))
            {
                return ProductType.DoorStation;
            }

            if (value.Contains("RECORDER", System.StringComparison.OrdinalIgnoreCase))
            {
                return ProductType.PritaRo;
            }

            return ProductType.Camera;
        }
    }
}
