using System;
using System.Reactive.Linq;
using System.Windows;
using Axis.UI.Mvvm;
using AxisVideoTransformLib;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.TiltOrientations;
using global::Common.Mediating;

namespace CameraCompanion.Media.ViewModes.Private
{
    /// <summary>
    /// The view mode of one video area: the mode stored for the camera and area is selected on the
    /// area's dewarping transform, and a linked collection follows changes published for the same area.
    /// </summary>
    internal class ViewModeCollectionViewModel : ViewModelBase, IViewModeCollectionViewModel
    {
        private readonly ViewModeCollectionViewModelParameters parameters;
        private readonly IViewModeSelectionService viewModeSelectionService;
        private readonly IDisposable viewModeChangedSubscription;

        public ViewModeCollectionViewModel(
            ViewModeCollectionViewModelParameters parameters,
            ISelectedViewModeSettingService selectedViewModeSettingService,
            IProvider<IDewarpingTransform, IViewModeSelectionService> viewModeSelectionServiceProvider,
            IMediator mediator)
        {
            this.parameters = parameters;
            this.viewModeSelectionService = viewModeSelectionServiceProvider.Create(parameters.DewarpingTransform);
            selectedViewModeSettingService.TryGetSelectedViewMode(parameters.CameraId, parameters.AreaIdentifier, out var viewMode);
            this.viewModeSelectionService.SetSelectedViewMode(viewMode);

            if (parameters.LinkedViewModeCollection)
            {
                this.viewModeChangedSubscription = mediator.DataObservable<ViewModeChangedData>()
                    .Where(data => data.CameraId == parameters.CameraId && data.AreaIdentifier == parameters.AreaIdentifier)
                    .Subscribe(data =>
                    {
                        this.viewModeSelectionService.SetSelectedViewMode(data.NewViewMode);
                        parameters.ActionOnViewModeChanged();
                    });
            }
        }

        public bool IsSelectedViewModeSingleView => this.viewModeSelectionService.GetSelectedViewMode() == ViewMode.Single;

        public Visibility ViewModeListVisibility => this.parameters.TiltOrientation == TiltOrientation.NotApplicable
            ? Visibility.Collapsed
            : Visibility.Visible;

        public void Dispose()
        {
            this.viewModeChangedSubscription?.Dispose();
        }
    }
}
