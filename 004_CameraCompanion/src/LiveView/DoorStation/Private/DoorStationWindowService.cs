using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.DependencyInjection;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// Opens one call window per door station with an incoming call; a repeated call while its
    /// window is open keeps ringing in that window.
    /// </summary>
    [SingleInstance]
    internal class DoorStationWindowService : IDoorStationWindowService
    {
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;
        private readonly IDispatcherService dispatcher;
        private readonly Func<Camera, IDoorStationWindowViewModel> windowViewModelProvider;
        private readonly ISet<string> openWindows = new HashSet<string>();

        public DoorStationWindowService(ICameraService cameraService, IViewService viewService, IDispatcherService dispatcher,
            Func<Camera, IDoorStationWindowViewModel> windowViewModelProvider)
        {
            this.cameraService = cameraService;
            this.viewService = viewService;
            this.dispatcher = dispatcher;
            this.windowViewModelProvider = windowViewModelProvider;
        }

        public void ShowDoorStationWindow(string serialNumber)
        {
            var camera = cameraService.GetCamerasForDevice(serialNumber).FirstOrDefault();
            if (camera == null)
            {
                return;
            }

            dispatcher.BeginDispatchOnUIThread(() =>
            {
                if (openWindows.Add(serialNumber))
                {
                    viewService.ShowAsync<DoorStationWindow>(null, windowViewModelProvider(camera))
                        .ContinueWith(_ => dispatcher.BeginDispatchOnUIThread(() => openWindows.Remove(serialNumber)));
                }
            });
        }
    }
}
