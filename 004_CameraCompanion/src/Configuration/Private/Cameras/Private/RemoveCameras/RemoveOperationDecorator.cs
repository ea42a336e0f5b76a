/*
 * Wraps a camera removal operation in at most one extra behavior chosen from the removal options,
 * using the factory delegates supplied at construction.
 */
using System;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class RemoveOperationDecorator : IRemoveOperationDecorator
    {
        private readonly Func<IRemoveCameraOperation, IRecordingsStopper> decorateWithRecordingsStopper;
        private readonly Func<IRemoveCameraOperation, CameraNasInfo, IRecordingsRemover> decorateWithRecordingsRemover;

        public RemoveOperationDecorator(
            Func<IRemoveCameraOperation, IRecordingsStopper> decorateWithRecordingsStopper,
            Func<IRemoveCameraOperation, CameraNasInfo, IRecordingsRemover> decorateWithRecordingsRemover)
        {
            this.decorateWithRecordingsStopper = decorateWithRecordingsStopper;
            this.decorateWithRecordingsRemover = decorateWithRecordingsRemover;
        }

        public IRemoveCameraOperation DecorateWithSpecifiedOptions(
            IRemoveCameraOperation removeCameraOperation,
            RemoveCameraOptions removeCameraOptions)
        {
            // The options are dereferenced unless the remover branch is taken, so they must not be
            // null.
            IRemoveCameraOperation result = removeCameraOperation;

            // NAS options that ask to remove previous recordings take priority and get the
            // remover, which receives the camera's NAS info. Otherwise the stopper is used when
            // IsStoppingRecordings is set, and with neither flag the operation is returned
            // unchanged. For example, NAS options with RemovePreviousRecordings false and
            // IsStoppingRecordings true get only the stopper.
            var autoConfigNasOptions = removeCameraOptions as RemoveAutoConfigNasCameraOptions;
            if (autoConfigNasOptions != null && autoConfigNasOptions.RemovePreviousRecordings)
            {
                result = decorateWithRecordingsRemover(result, autoConfigNasOptions.CameraNasInfo);
            }
            else if (removeCameraOptions.IsStoppingRecordings)
            {
                result = decorateWithRecordingsStopper(result);
            }

            return result;
        }
    }
}
