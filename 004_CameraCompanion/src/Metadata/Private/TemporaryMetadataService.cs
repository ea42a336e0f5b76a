/*
 * Provides a metadata stream for a device for as long as the caller holds the returned handle. If
 * the camera service already knows the device, nothing is created and the handle does nothing.
 * Otherwise a filter thread is created and started, and it is interrupted when the handle is
 * disposed.
 */
namespace CameraCompanion.Metadata.Private
{
    using System;
    using System.Threading.Tasks;
    using Axis.Core.DependencyInjection;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;

    [SingleInstance]
    internal class TemporaryMetadataService : ITemporaryMetadataService
    {
        private readonly ICameraService cameraService;
        private readonly IFilterThreadCreator filterChainCreator;

        public TemporaryMetadataService(ICameraService cameraService, IFilterThreadCreator filterChainCreator)
        {
            this.cameraService = cameraService;
            this.filterChainCreator = filterChainCreator;
        }

        /// <summary>
        /// Errors from creating the filter thread, such as FilterThreadCreationException, reach the
        /// caller, and no handle is returned in that case.
        /// </summary>
        public async Task<IDisposable> CreateMetadataThreadAsync(Device device)
        {
            if (this.cameraService.TryGetDevice(device.SerialNumber, out _))
            {
                return new UnneccessaryFilterThread();
            }

            var filterThread = await this.filterChainCreator.CreateFilterThreadAsync(device);
            filterThread.Start();

            return new FilterThreadDisposer(filterThread);
        }

        private class FilterThreadDisposer : IDisposable
        {
            private readonly Axis.MediaStreaming.IFilterThread filterThread;

            public FilterThreadDisposer(Axis.MediaStreaming.IFilterThread filterThread)
            {
                this.filterThread = filterThread;
            }

            public void Dispose()
            {
                // Interrupt is issued without waiting for the thread to end, and disposing twice
                // interrupts it twice.
                this.filterThread.Interrupt();
            }
        }

        private class UnneccessaryFilterThread : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
