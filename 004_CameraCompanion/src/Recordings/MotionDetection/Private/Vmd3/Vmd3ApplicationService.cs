/*
 * Adapts the shared camera application install and start flow for the VMD3 application. It gives
 * the base class the application name, the bundled version and a package file name. It also
 * extends starting: once the base start reports Ok, the enabler turns motion detection on for all
 * video sources. A non-Ok status from either step is returned unchanged.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    using Common.Delay;
    using Devices;
    using Devices.Applications;
    using Wrappers.Vapix.Application;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Common.FileSystem;

    internal class Vmd3ApplicationService : CameraApplicationServiceBase, IVmd3ApplicationService
    {
        private readonly IVmd3Enabler vmd3Enabler;

        public Vmd3ApplicationService(
            IApplicationClientWrapper applicationClientWrapper,
            IAssemblyResourceLoader assemblyResourceLoader,
            IVmd3Enabler vmd3Enabler,
            IAcapCharacteristicsLookup acapCharacteristicsLookup,
            IDelayService delayService)
            : base(applicationClientWrapper, assemblyResourceLoader, acapCharacteristicsLookup, delayService)
        {
            this.vmd3Enabler = vmd3Enabler;
        }

        protected override string ApplicationName => "VMD3";

        protected override Version BundledApplicationVersion => new Version("3.1.1");

        /// <summary>
        /// The package name is fixed, so every device gets the same file whatever its model.
        /// </summary>
        protected override Task<string> GetFileNameAsync(Device device)
        {
            var fileName = "AXIS_Video_Motion_Detection_3_1-1.eap";
            return Task.FromResult(fileName);
        }

        protected override async Task<CameraApplicationStatus> StartApplicationAsync(Device device, CancellationToken ct)
        {
            var status = await base.StartApplicationAsync(device, ct);

            // Enabling runs only after a successful start, and its status replaces the start
            // status as the final result.
            if (status == CameraApplicationStatus.Ok)
            {
                status = await this.vmd3Enabler.EnableVmd3OnAllSourcesAsync(device, ct);
            }

            return status;
        }
    }
}
