/*
 * Presents the capture modes of the camera selected at construction time and lets the user pick
 * one. OnLoadedAsync reads the supported and current modes from the capture mode info cache,
 * assigns them and raises change notification for every property. Each later assignment to
 * SelectedCaptureMode is passed on to the selected capture mode setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.CaptureModes.Private;

namespace CameraCompanion.Devices.CaptureModes.Private
{
    internal class CaptureModeViewModel : ViewModelBase
    {
        private readonly CameraId cameraId;
        private readonly ICaptureModeInfoCache captureModeInfoCache;
        private readonly ISelectedCaptureModeSetter selectedCaptureModeSetter;

        public CaptureModeViewModel(ICameraSelectionService cameraSelectionService,
            ICaptureModeInfoCache captureModeInfoCache,
            ISelectedCaptureModeSetter selectedCaptureModeSetter)
        {
            // A camera must already be selected when the view model is built; its id is captured
            // once and is not updated afterwards.
            Asserter.Requires(cameraSelectionService.SelectedCamera != CameraId.None);
            this.cameraId = cameraSelectionService.SelectedCamera;
            this.captureModeInfoCache = captureModeInfoCache;
            this.selectedCaptureModeSetter = selectedCaptureModeSetter;
        }

        public IReadOnlyList<CaptureMode> SupportedCaptureModes { get; private set; }

        public CaptureMode SelectedCaptureMode
        {
            get { return Get<CaptureMode>(nameof(SelectedCaptureMode)); }
            set
            {
                Set(value);
                selectedCaptureModeSetter.SetSelectedCaptureMode(value);
            }
        }

        /// <summary>
        /// Before loading, the list is null, so the lifted comparison is false; with two or more
        /// modes it is true, and with exactly one it is false.
        /// </summary>
        public bool IsCaptureModeSelectionSupported => SupportedCaptureModes?.Count() > 1;

        public override async Task OnLoadedAsync()
        {
            CaptureModeInfo captureModeInfo = await captureModeInfoCache.GetCaptureModeInfoAsync(this.cameraId);

            this.SupportedCaptureModes = captureModeInfo.SupportedCaptureModes;
            this.SelectedCaptureMode = captureModeInfo.CurrentCaptureMode;
            NotifyAllPropertiesChanged();

            await base.OnLoadedAsync();
        }
    }
}
