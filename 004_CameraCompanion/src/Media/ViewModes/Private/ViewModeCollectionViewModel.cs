using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Choosing a mode stores it for the area and publishes it.
    /// </summary>
    internal class ViewModeCollectionViewModel : ViewModelBase, IViewModeCollectionViewModel
    {
        private readonly ViewModeCollectionViewModelParameters parameters;
        private readonly IViewModeSelectionService viewModeSelectionService;
        private readonly ISelectedViewModeSettingService selectedViewModeSettingService;
        private readonly IMediator mediator;
        private readonly IDisposable viewModeChangedSubscription;

        public ViewModeCollectionViewModel(
            ViewModeCollectionViewModelParameters parameters,
            ISelectedViewModeSettingService selectedViewModeSettingService,
            IProvider<IDewarpingTransform, IViewModeSelectionService> viewModeSelectionServiceProvider,
            IMediator mediator)
        {
            this.parameters = parameters;
            this.selectedViewModeSettingService = selectedViewModeSettingService;
            this.mediator = mediator;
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
                        this.OnPropertyChanged(nameof(this.SelectedViewMode));
                        parameters.ActionOnViewModeChanged();
                    });
            }
        }

        public IEnumerable<ViewMode> ViewModes { get; } = Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>().ToList();

        public ViewMode SelectedViewMode
        {
            get => this.viewModeSelectionService.GetSelectedViewMode();
            set
            {
                this.viewModeSelectionService.SetSelectedViewMode(value);
                this.selectedViewModeSettingService.StoreSelectedViewMode(this.parameters.CameraId, this.parameters.AreaIdentifier, value);
                this.mediator.NotifyNewData(new ViewModeChangedData(this.parameters.CameraId, this.parameters.AreaIdentifier, value));
                this.OnPropertyChanged();
                this.parameters.ActionOnViewModeChanged();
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
