/*
 * Decides whether a device identified by serial number may still yield new cameras. It compares
 * the number of cameras already registered for it with the source count the device itself reports.
 * The device is queried over VAPIX only when cameras already exist, and any doubt resolves to
 * "yes, add it".
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Devices.Discovery.Private
{
    using Properties = Axis.Vapix.Parameters.Properties;

    internal class ExistingDeviceFilter : IExistingDeviceFilter
    {
        private readonly ICameraService cameraService;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IVapixParametersParser vapixParametersParser;
        /// <summary>
        /// These parameters are fetched in one request. Of them, only the source count is read
        /// here, through the parser.
        /// </summary>
        private readonly IList<string> requestParameters = new List<string>
        {
            Properties.Firmware.Version, 
            ImageSource.I(0).CameraTiltOrientation, 
            Image.I_All.Enabled, 
            Properties.Image.NbrOfViews,
            ImageSource.NbrOfSources,
            Brand.ProdType,
            Properties.VideoOutputControl.VideoOutputControl,
            Properties.System.Architecture,
            Properties.System.Soc
        };

        public ExistingDeviceFilter(ICameraService cameraService, IParamClientWrapper paramClientWrapper, IVapixParametersParser vapixParametersParser)
        {
            this.cameraService = cameraService;
            this.paramClientWrapper = paramClientWrapper;
            this.vapixParametersParser = vapixParametersParser;
        }

        public async Task<bool> HasMoreVideoPortsToAddAsync(string serialNumber, CancellationToken ct)
        {
            IReadOnlyCollection<Camera> existingCameras = cameraService.GetCamerasForDevice(serialNumber);

            // If the device has no cameras yet, every one of its video ports is still free, so no
            // query is needed.
            if (!existingCameras.Any())
            {
                return true;
            }

            // All cameras for the serial number share one physical device, so the first one is
            // enough to query it.
            Camera firstCamera = existingCameras.First();
            
            NameValueCollection parameters;
            try
            {
                parameters = await paramClientWrapper.GetParametersAsync(firstCamera.Device, requestParameters, ct);
            }
            catch (VapixException exception)
            {
                Log.Error("Error getting parameters from camera {0}, Error: {1}", firstCamera, exception);
                // A failed query does not hide the device: it is still reported as addable. Other
                // exceptions, such as cancellation, propagate to the caller.
                return true;
            }

            int? maxVideoPorts = vapixParametersParser.GetSourceCount(parameters);

            // Example: a reported source count of 4 with 2 cameras returns true, while 2 with 2
            // returns false. Missing parameters or an unknown count also return true.
            return parameters == null || 
                maxVideoPorts == null || 
                maxVideoPorts > existingCameras.Count;
        }
    }
}
