/*
 * Backs the recording schedule panel for one camera on a device, where the user picks always-on
 * recording or a set of schedules and can add, edit or delete schedules. The list holds selectable
 * items whose active flags carry across each reload from the device by matching ids. Add and edit
 * open the add/edit dialog through the injected factory and reload the list after OK. Edits are
 * also recorded in ScheduleEdits as old and new id pairs. Deletion asks for confirmation and
 * refuses a schedule that is still in use elsewhere.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using CameraCompanion.Cameras;
    using CameraCompanion.Common.UI.Progress;
    using CameraCompanion.Devices;
    using System.Linq;
    using System.Collections.ObjectModel;
    using CameraCompanion.Properties;
    using Axis.Vapix;

    internal class ScheduleControlViewModel : ViewModelBase, IScheduleControlViewModel
    {
        private readonly Device onDevice;
        private readonly Camera camera;
        private readonly IRecordScheduleService scheduleService;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        /// <summary>
        /// Builds a dialog view model from its parameters; passing the selected schedule opens the
        /// dialog in edit mode.
        /// </summary>
        private readonly Func<AddEditScheduleDialogParameters, IAddEditScheduleDialogViewModel> addEditScheduleDialogViewModelProvider;
        /// <summary>
        /// Schedule ids treated as in use besides those the service reports; a schedule listed here
        /// cannot be deleted.
        /// </summary>
        private readonly IEnumerable<string> additionalActiveScheduleIds;

        public ScheduleControlViewModel(ScheduleControlParameters parameters, IRecordScheduleService scheduleService, IViewService viewService, IProgressService progressService, Func<AddEditScheduleDialogParameters, IAddEditScheduleDialogViewModel> addEditDialogProvider)
        {
            Parameter.RequiresNotNull(parameters);
            this.scheduleService = scheduleService;
            this.viewService = viewService;
            this.addEditScheduleDialogViewModelProvider = addEditDialogProvider;
            this.progressService = progressService;

            this.ScheduleEdits = new List<ScheduleEdit>();
            // Adding needs the schedules option; editing and deleting also need a selected
            // schedule.
            this.AddNewScheduleCommand = new RelayCommandAsync(this.AddNewScheduleAsync, () => this.IsSchedulesChecked);
            this.DeleteScheduleCommand = new RelayCommandAsync(this.DeleteSelectedScheduleAsync, this.CanDeleteSelectedSchedule);
            this.EditScheduleCommand = new RelayCommandAsync(this.EditSelectedScheduleAsync, this.CanEditSelectedSchedule);

            this.onDevice = parameters.OnDevice;
            this.camera = parameters.Camera;
            this.Schedules = new ObservableCollection<SelectableScheduleViewModel>();
            // SetSchedules fills the list and picks the option. additionalActiveScheduleIds is
            // read only when deleting, so assigning it afterwards does not affect this step.
            this.SetSchedules(parameters.Schedules, parameters.ActiveScheduleIds);

            this.additionalActiveScheduleIds = parameters.AdditionalActiveScheduleIds;
        }

        public ICommand AddNewScheduleCommand { get; }

        public ICommand DeleteScheduleCommand { get; }

        public ICommand EditScheduleCommand { get; }

        public bool IsAlwaysOnChecked
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsSchedulesChecked
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        /// <summary>
        /// Turns true after an add or edit dialog ends with OK or a removal completes, and nothing
        /// here sets it back.
        /// </summary>
        public bool IsSchedulesUpdated { get; private set; }

        public ObservableCollection<SelectableScheduleViewModel> Schedules { get; }

        /// <summary>
        /// One entry per confirmed edit, stamped with the UTC time of the edit.
        /// </summary>
        public IList<ScheduleEdit> ScheduleEdits { get; }

        public SelectableScheduleViewModel SelectedSchedule
        {
            get { return this.Get<SelectableScheduleViewModel>(); }
            set { this.Set(value); }
        }

        public override async Task OnLoadedAsync()
        {
            // Reloads from the device without a selection, keeping the active flags set by the
            // constructor.
            await this.RefreshScheduleListAsync().ConfigureAwait(false);
        }

        internal bool CanEditSelectedSchedule()
        {
            return this.IsSchedulesChecked && this.SelectedSchedule != null;
        }

        internal bool CanDeleteSelectedSchedule()
        {
            return this.IsSchedulesChecked && this.SelectedSchedule != null;
        }

        private void SetSchedules(IEnumerable<WeeklySchedule> weeklySchedules, IEnumerable<string> activeScheduleIds)
        {
            // No schedules at all means always-on with an empty list.
            if (!weeklySchedules.Any())
            {
                this.IsAlwaysOnChecked = true;
                return;
            }

            foreach (var schedule in weeklySchedules)
            {
                this.Schedules.Add(new SelectableScheduleViewModel(schedule));
            }

            // If schedules exist but none is active, the list is shown while always-on stays
            // chosen.
            if (!activeScheduleIds.Any())
            {
                this.IsAlwaysOnChecked = true;
                return;
            }

            this.IsSchedulesChecked = true;

            // Each active id is looked up in the list; ids with no matching schedule are skipped.
            foreach (var selectableSchedule in activeScheduleIds
                .Select(scheduleId => this.Schedules.FirstOrDefault(s => s.Id == scheduleId))
                .Where(schedule => schedule != null))
            {
                selectableSchedule.IsActive = true;
            }
        }

        private async Task AddNewScheduleAsync()
        {
            Log.Info("ControlEvent - add new schedule");

            var addEditViewModel = this.addEditScheduleDialogViewModelProvider.Invoke(
                new AddEditScheduleDialogParameters(this.onDevice, this.Schedules));

            // The result is a nullable bool and only true counts, so closing or cancelling leaves
            // the list untouched.
            var result = this.viewService.ShowDialog<AddEditScheduleDialog>(this, addEditViewModel);
            if (result == true)
            {
                this.IsSchedulesUpdated = true;
                // Passing the new id marks the new schedule active and selects it after the
                // reload.
                await this.RefreshScheduleListAsync(addEditViewModel.NewSchedule.Id);
            }
        }

        private async Task DeleteSelectedScheduleAsync()
        {
            Log.Info("ControlEvent - delete selected schedule");
            if (!this.ShowDeleteDialogClickedYes())
            {
                return;
            }

            try
            {
                // The removal runs behind a progress dialog; device exceptions from it are caught
                // below and reported by the schedule's name.
                await this.progressService.ShowProgressDialogAsync(this, this.RemoveSelectedScheduleAsync(), Resources.DeleteSchedule_Title, Resources.Schedule_DeleteSchedule);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to remove schedule {0} Error: {1}", this.SelectedSchedule.Name, exception);
                var message = Resources.Schedule_DeleteError.FormatUI(this.SelectedSchedule.Name);
                this.viewService.ShowMessageBox(this, message, Resources.DeleteSchedule_Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool ShowDeleteDialogClickedYes()
        {
            var message = Resources.DeleteSchedule_Confirmation.FormatUI(this.SelectedSchedule.Name);
            return this.viewService.ShowMessageBox(this, message, Resources.DeleteSchedule_Title, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes;
        }

        private async Task RemoveSelectedScheduleAsync()
        {
            // A schedule still in use is not removed, and the refusal message is shown from inside
            // the progress operation.
            if (await this.IsOkToDeleteSelectedScheduleAsync())
            {
                await this.scheduleService.RemoveRecordScheduleAsync(this.onDevice, this.SelectedSchedule.Id);
                this.IsSchedulesUpdated = true;
                await this.RefreshScheduleListAsync();
            }
            else
            {
                this.viewService.ShowMessageBox(this, Resources.DeleteSchedule_NotAllowed, Resources.DeleteSchedule_Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private async Task<bool> IsOkToDeleteSelectedScheduleAsync()
        {
            // The service lists ids in use by other video sources. Deletion is allowed only if the
            // selected id is in neither that list nor additionalActiveScheduleIds.
            var activeScheduleIds = await this.scheduleService.GetOtherVideoSourcesActiveScheduleIdsAsync(this.onDevice, this.camera, CancellationToken.None);
            return activeScheduleIds.All(id => id != this.SelectedSchedule.Id) && !this.additionalActiveScheduleIds.Contains(this.SelectedSchedule.Id);
        }

        private async Task EditSelectedScheduleAsync()
        {
            Log.Info("ControlEvent - edit selected schedule");

            var addEditViewModel = this.addEditScheduleDialogViewModelProvider.Invoke(
                new AddEditScheduleDialogParameters(this.onDevice, this.Schedules, this.SelectedSchedule.Schedule));

            // Captured before the dialog opens, because the reload rebuilds the items and the edit
            // may give the schedule a new Id.
            var oldId = this.SelectedSchedule.Id;
            var scheduleActive = this.SelectedSchedule.IsActive;

            var result = this.viewService.ShowDialog<AddEditScheduleDialog>(this, addEditViewModel);
            if (result == true)
            {
                this.IsSchedulesUpdated = true;
                this.ScheduleEdits.Add(new ScheduleEdit { OldId = oldId, NewId = addEditViewModel.NewSchedule.Id, EditTimestamp = DateTime.UtcNow });
                // An active schedule stays active under its new id and is selected, while an empty
                // string adds no active id. For example, old "3" active and new "5" give active
                // ids ["3","5"], so the reloaded "5" is active and selected.
                var selectNewSchedule = scheduleActive ? addEditViewModel.NewSchedule.Id : string.Empty;
                await this.RefreshScheduleListAsync(selectNewSchedule);
            }
        }

        private async Task RefreshScheduleListAsync(string selectScheduleId = null)
        {
            try
            {
                this.HandleListSchedulesResponse(await this.scheduleService.ListRecordSchedulesAsync(this.onDevice, CancellationToken.None), selectScheduleId);
            }
            catch (VapixException exception)
            {
                // On failure the current list and its active flags stay as they were.
                Log.Warn("Failed to list schedules on device {0} Error: {1}", this.onDevice.SerialNumber, exception);
            }
        }

        private void HandleListSchedulesResponse(IEnumerable<WeeklySchedule> result, string selectScheduleId)
        {
            // The active flags live on the items about to be cleared, so their ids are read first;
            // ids that are gone from the device simply match nothing.
            var activeScheduleIds = this.Schedules.Where(s => s.IsActive).Select(s => s.Id).ToList();
            if (!string.IsNullOrWhiteSpace(selectScheduleId))
            {
                activeScheduleIds.Add(selectScheduleId);
            }

            this.Schedules.Clear();
            foreach (var schedule in result)
            {
                // Reloaded items are new objects, so active state carries over only through id
                // matching.
                var selectableSchedule = new SelectableScheduleViewModel(schedule) { IsActive = activeScheduleIds.Contains(schedule.Id) };
                this.Schedules.Add(selectableSchedule);
            }

            // Null when no id was given or the id is not in the reloaded list, which clears the
            // selection.
            this.SelectedSchedule = this.Schedules.FirstOrDefault(schedule => schedule.Id == selectScheduleId);
        }
    }
}
