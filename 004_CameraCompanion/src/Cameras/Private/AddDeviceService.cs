/*
 * Adds chosen cameras and NVRs by handing each sequence to its own service.
 */
namespace CameraCompanion.Cameras.Private
{
    using System.Collections.Generic;

    using Axis.Core.Contracts;

    using Nvr;

    using Serializable;

    internal class AddDeviceService : IAddDeviceService
    {
        private readonly ICameraService cameraService;
        private readonly INvrService nvrService;

        public AddDeviceService(
            ICameraService cameraService,
            INvrService nvrService)
        {
            this.cameraService = cameraService;
            this.nvrService = nvrService;
        }

        public void AddDevices(IEnumerable<AddableCamera> cameras, IEnumerable<NvrSerializable> nvrs)
        {
            // Both arguments are checked before anything is added, so a null NVR sequence leaves
            // the camera service untouched; cameras are then added before NVRs.
            Parameter.RequiresNotNull(cameras, nameof(cameras));
            Parameter.RequiresNotNull(nvrs, nameof(nvrs));

            this.cameraService.AddRange(cameras);
            this.nvrService.AddRange(nvrs);
        }
    }
}
