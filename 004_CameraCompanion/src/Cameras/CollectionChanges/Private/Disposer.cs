/*
 * Ties the lifetime of a disposable to a camera. It is disposed when the camera collection change
 * notifier first reports a removing action that includes that camera's id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using CameraCompanion.Cameras;

namespace CameraCompanion.Cameras.CollectionChanges.Private
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402: FileMayOnlyContainASingleClass", Justification = "Internal classes are allowed in the same file as their primary class.")]
    internal class Disposer : IDisposer
    {
        private readonly ICameraCollectionChangeNotifier cameraCollectionChangeNotifier;

        public Disposer(ICameraCollectionChangeNotifier cameraCollectionChangeNotifier)
        {
            this.cameraCollectionChangeNotifier = cameraCollectionChangeNotifier;
        }

        public void DisposeWhenCameraIsRemoved(IDisposable disposable, CameraId cameraId)
        {
            // FirstOrDefaultAsync ends after the first match, so Dispose runs at most once. If the
            // stream completes with no match it emits a default value, and the disposable is
            // disposed then too. The subscription handle is not kept.
            this.cameraCollectionChangeNotifier.CameraCollectionChanges
                .FirstOrDefaultAsync(notification => FilterOnRemovingAndCameraId(notification, cameraId))
                .Subscribe(_ => disposable.Dispose());
        }

        private static bool FilterOnRemovingAndCameraId(CameraCollectionChangeNotification notification, CameraId cameraId)
        {
            // Only the Removing action counts.
            return notification.Action == CameraCollectionChangeAction.Removing && notification.Cameras.Any(camera => camera.Id == cameraId);
        }
    }
}
