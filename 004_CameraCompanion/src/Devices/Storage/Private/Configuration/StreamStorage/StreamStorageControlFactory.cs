/*
 * Supplies the NVR stream storage view model for a camera only when that camera's selected storage
 * is StreamStorage. TryCreateAsync looks up the selected storage by camera id. On a match, it
 * builds the view model through the injected provider delegate with the same parameters. Otherwise
 * it logs at debug level and returns null, so callers must treat null as "this storage control
 * does not apply".
 */
namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    using System;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    internal class StreamStorageControlFactory : IStorageControlFactory
    {
        private readonly Func<StorageControlParameters, INvrStreamStorageControlViewModel> provider;
        private readonly ISelectedStorageService selectedStorageService;

        public StreamStorageControlFactory(
            Func<StorageControlParameters, INvrStreamStorageControlViewModel> provider,
            ISelectedStorageService selectedStorageService)
        {
            this.provider = provider;
            this.selectedStorageService = selectedStorageService;
        }

        public async Task<IStorageControlViewModel> TryCreateAsync(StorageControlParameters parameters)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            // A null selected storage also fails the type test and leads to the null return.
            if ((await selectedStorageService.GetSelectedStorageAsync(
                parameters.Camera.Id)) is CameraCompanion.Devices.Storage.StreamStorage)
            {
                return provider.Invoke(parameters);
            }

            Log.Debug($"Device {parameters.Camera.Device} not allowed for NVR stream storage.");
            return null;
        }
    }
}
