/*
 * Keeps a list of per-camera live view models in step with the camera collection change stream,
 * and starts or stops streaming on all of them. The constructor subscribes to the notifier and
 * moves delivery onto the scheduler from the scheduler provider. Each notification is routed by
 * its action to add, remove, update or reorder the list. View models are matched to cameras by
 * camera Id, not by reference. Consumers see the same list through a read-only wrapper, so changes
 * made here raise their collection-changed events too, and Dispose ends the subscription.
 */
namespace CameraCompanion.LiveView.Thumbnails.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Linq;

    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.UI.UIDispatcher;

    using ApplicationStartup.Services;

    using Cameras;
    using Cameras.CollectionChanges;

    using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;

    /// <summary>
    /// The live view's camera list. Built with the application (an auto-started plugin), so the
    /// cameras announced when the first session starts are listed before the live view is shown.
    /// </summary>
    [SingleInstance]
    internal class LiveCamerasService : LiveView.Private.ILiveCamerasService, IAutoStartedPlugin
    {
        private readonly IDispatcherService dispatcherService;
        private readonly Func<Camera, LiveView.Private.ILiveCameraViewModel> liveCameraViewModelProvider;
        /// <summary>
        /// The mutable list behind Cameras; in the shown code only the notification handlers here
        /// change it.
        /// </summary>
        private readonly ObservableCollection<LiveView.Private.ILiveCameraViewModel> cameras;
        private readonly ReadOnlyObservableCollection<LiveView.Private.ILiveCameraViewModel> readOnlyCameras;
        /// <summary>
        /// Held so Dispose can end the notification subscription made in the constructor.
        /// </summary>
        private readonly IDisposable subscription;

        public LiveCamerasService(
            IDispatcherService dispatcherService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            Func<Camera, LiveView.Private.ILiveCameraViewModel> liveCameraViewModelProvider,
            ISchedulerProvider schedulerProvider)
        {
            this.dispatcherService = dispatcherService;
            this.liveCameraViewModelProvider = liveCameraViewModelProvider;
            this.cameras = new ObservableCollection<LiveView.Private.ILiveCameraViewModel>();

            this.readOnlyCameras = new ReadOnlyObservableCollection<LiveView.Private.ILiveCameraViewModel>(this.cameras);

            // ObserveOn moves each handler call onto the provided scheduler, so list changes
            // happen there rather than on the notifier's thread.
            this.subscription = cameraCollectionChangeNotifier.CameraCollectionChanges
                .ObserveOn(schedulerProvider.GetScheduler())
                .Subscribe(this.OnCameraCollectionChanged);
        }

        /// <inheritdoc />
        public ReadOnlyObservableCollection<LiveView.Private.ILiveCameraViewModel> Cameras => this.readOnlyCameras;

        /// <summary>
        /// Being built is what subscribes to the camera list changes.
        /// </summary>
        public void Start()
        {
        }

        public void Dispose() => this.subscription.Dispose();

        /// <inheritdoc />
        public void StartStreaming()
        {
            // The loop is queued on the UI thread without waiting for it, so it sees the list as
            // it stands when it runs, not as it stood when StartStreaming was called.
            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                foreach (var camera in this.cameras)
                {
                    camera.StartStreaming();
                }
            });
        }

        /// <inheritdoc />
        public void StopStreaming()
        {
            // Queued the same way as StartStreaming, so this call returns before any camera has
            // stopped.
            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                foreach (var camera in this.cameras)
                {
                    camera.StopStreaming();
                }
            });
        }

        private void OnCameraCollectionChanged(CameraCollectionChangeNotification notification)
        {
            // Actions other than these four leave the list unchanged.
            switch (notification.Action)
            {
                case CameraCollectionChangeAction.Added:
                    this.AddCameras(notification.Cameras);
                    break;
                case CameraCollectionChangeAction.Removing:
                    this.RemoveCameras(notification.Cameras);
                    break;
                case CameraCollectionChangeAction.Updated:
                    this.UpdateCameras(notification.Cameras);
                    break;
                case CameraCollectionChangeAction.Reordered:
                    this.ReorderCameras(notification.Cameras);
                    break;
            }
        }

        private void AddCameras(IEnumerable<Camera> camerasToAdd)
        {
            foreach (var camera in camerasToAdd)
            {
                // Each camera gets a new view model from the factory, appended at the end in the
                // notification's order.
                this.cameras.Add(this.liveCameraViewModelProvider(camera));
            }
        }

        private void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            // Cameras with no matching view model are dropped by the null filter. The query is
            // lazy, so each lookup runs just before its removal, and a camera listed twice finds
            // nothing the second time and is skipped.
            var viewModelsToRemove = camerasToRemove
                .Select(this.TryFindCamera)
                .Where(camera => camera != null);

            foreach (var viewModel in viewModelsToRemove)
            {
                this.cameras.Remove(viewModel);
            }
        }

        private void UpdateCameras(IEnumerable<Camera> camerasToUpdate)
        {
            foreach (var camera in camerasToUpdate)
            {
                var viewModel = this.TryFindCamera(camera);

                if (viewModel != null)
                {
                    // The existing view model is kept and only its Camera is replaced, so its
                    // position in the list and any selection of it stay as they are.
                    viewModel.Camera = camera;
                }
            }
        }

        private void ReorderCameras(IEnumerable<Camera> reorderedCameras)
        {
            // Walks the new order and, at each index where the list holds a different camera,
            // moves the matching view model there. Example: list A,B,C and new order C,A,B: at 0,
            // C differs from A, so C is removed and inserted at 0, giving C,A,B; indexes 1 and 2
            // then match. A camera with no view model is skipped, and that slot keeps whatever it
            // holds.
            for (var i = 0; i < reorderedCameras.Count(); i++)
            {
                try
                {
                    var camera = reorderedCameras.ElementAt(i);

                    // When the new order is longer than the list, this.Cameras[i] throws
                    // ArgumentOutOfRangeException; the catch logs a warning and the loop goes on
                    // with the next index.
                    if (camera.Id != this.Cameras[i].Camera.Id)
                    {
                        var viewModel = this.TryFindCamera(camera);
                        if (viewModel != null)
                        {
                            this.cameras.Remove(viewModel);
                            this.cameras.Insert(i, viewModel);
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    Log.Warn("Failed to reorder camera list after add camera or delete camera from the" +
                             "current site. Possible due to earlier synchronization failure with SolmeBex.");
                }
            }
        }

        private LiveView.Private.ILiveCameraViewModel TryFindCamera(Camera camera)
        {
            // Returns null when no view model has the camera's Id; every caller here skips that
            // case.
            return this.cameras.FirstOrDefault(viewModel => viewModel.Camera.Id == camera.Id);
        }
    }
}
