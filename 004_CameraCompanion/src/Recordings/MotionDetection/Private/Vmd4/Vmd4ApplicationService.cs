/*
 * Adapts the shared camera application flow for the VMD4 application, installed under the name
 * "vmd". The package file name is not fixed; it is resolved per device by the ACAP info builder.
 * Fixed waits are added after a successful upload and after a successful start. The waits are
 * skipped when the base step reports anything but Ok, and they honour the caller's cancellation
 * token. The delay service is also passed to the base class, and a copy is kept here for these
 * extra waits.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    using Common.Delay;
    using Devices;
    using Devices.Applications;
    using Devices.Applications.Vmd4;
    using Wrappers.Vapix.Application;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Common.FileSystem;

    internal class Vmd4ApplicationService : CameraApplicationServiceBase, IVmd4ApplicationService
    {
        /// <summary>
        /// Both pauses are 10 seconds and are applied only after the matching base step returns Ok.
        /// </summary>
        private static readonly TimeSpan Vmd4StartDelay = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan Vmd4UploadDelay = TimeSpan.FromSeconds(10);

        private readonly IVmd4AcapInfoBuilder acapInfoBuilder;
        private readonly IDelayService delayService;

        public Vmd4ApplicationService(
            IApplicationClientWrapper applicationClientWrapper,
            IAssemblyResourceLoader assemblyResourceLoader,
            IVmd4AcapInfoBuilder acapInfoBuilder,
            IAcapCharacteristicsLookup acapCharacteristicsLookup,
            IDelayService delayService)
            : base(applicationClientWrapper, assemblyResourceLoader, acapCharacteristicsLookup, delayService)
        {
            this.acapInfoBuilder = acapInfoBuilder;
            this.delayService = delayService;
        }

        protected override string ApplicationName => "vmd";

        protected override Version BundledApplicationVersion => new Version("4.2.5");

        protected override async Task<string> GetFileNameAsync(Device device)
        {
            // The builder is called with CancellationToken.None, so resolving the file name cannot
            // be cancelled.
            var acapInfo = await this.acapInfoBuilder.BuildAsync(device, CancellationToken.None);
            return acapInfo.FileName;
        }

        /// <summary>
        /// Upload and start are wrapped the same way: run the base step first, then pause only on
        /// Ok, then return the base status.
        /// </summary>
        protected override async Task<CameraApplicationStatus> UploadApplicationAsync(Device device, CancellationToken ct)
        {
            var result = await base.UploadApplicationAsync(device, ct);
            if (result == CameraApplicationStatus.Ok)
            {
                await this.delayService.WaitAsync(Vmd4UploadDelay, ct);
            }

            return result;
        }

        protected override async Task<CameraApplicationStatus> StartApplicationAsync(Device device, CancellationToken ct)
        {
            var startApplicationResult = await base.StartApplicationAsync(device, ct);
            if (startApplicationResult == CameraApplicationStatus.Ok)
            {
                await this.delayService.WaitAsync(Vmd4StartDelay, ct);
            }

            return startApplicationResult;
        }
    }
}
