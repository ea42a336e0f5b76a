/*
 * Immutable bundle naming a camera video source and the device it is on, with a product type for
 * each.
 */
using Axis.Core.Extensions;
using Axis.Core.Contracts;
using Axis.Core.Text;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Media.StreamProfiles
{
    public class StreamProfileParameters
    {
        public StreamProfileParameters(Device onDevice, ProductType onDeviceProductType, Camera camera, ProductType productType)
        {
            // Only the device and camera are required; the product types are not checked.
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(camera);

            OnDevice = onDevice;
            OnDeviceProductType = onDeviceProductType;
            Camera = camera;
            ProductType = productType;
        }
        public Device OnDevice { get; }

        public ProductType OnDeviceProductType { get; }

        public Camera Camera { get; }

        public ProductType ProductType { get; }

        public override string ToString()
        {
            // Yields text shaped like "<serial>:<sourceIndex>:<productType> on
            // <device>:<deviceProductType>".
            return Txt.I($"{Camera.SerialNumber}:{Camera.VideoSourceIndex}:{ProductType} on {OnDevice}:{OnDeviceProductType}");
        }
    }
}
