using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using Common.Help;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// Builds the storage panels of one camera from every storage control factory (each returns
    /// null when its kind does not fit) and applies the selected panel on OK.
    /// </summary>
    internal class StorageDialogViewModel : DialogViewModelBase, IStorageDialogViewModel
    {
        private readonly Camera camera;
        private readonly IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations;
        private readonly IEnumerable<IStorageControlFactory> storageControlFactories;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IHelpService helpService;

        public StorageDialogViewModel(
            Camera camera,
            IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations,
            IEnumerable<IStorageControlFactory> storageControlFactories,
            ISelectedStorageService selectedStorageService,
            IHelpService helpService)
        {
            this.camera = camera;
            this.storageConfigurations = storageConfigurations;
            this.storageControlFactories = storageControlFactories;
            this.selectedStorageService = selectedStorageService;
            this.helpService = helpService;
            StorageControls = new List<IStorageControlViewModel>();
        }

        public string CameraName => camera.Name;

        public IReadOnlyList<IStorageControlViewModel> StorageControls
        {
            get => Get<IReadOnlyList<IStorageControlViewModel>>();
            private set => Set(value);
        }

        public IStorageControlViewModel SelectedStorageControl
        {
            get => Get<IStorageControlViewModel>();
            set => Set(value);
        }

        public int? MaxNumberOfDays
        {
            get => Get<int?>();
            set => Set(value);
        }

        public override Task OnLoadedAsync()
        {
            return LoadStorageControlsAsync();
        }

        /// <summary>
        /// The panel whose storage the camera uses now is selected, else the first one.
        /// </summary>
        public async Task LoadStorageControlsAsync()
        {
            var currentStorage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            MaxNumberOfDays = currentStorage?.CleanupMaxAge ?? StorageConstants.DefaultMaxNumberOfDaysAllowedValue;

            var parameters = new StorageControlParameters(
                camera,
                currentStorage,
                () => Close(true),
                storageConfigurations,
                () => helpService.ShowHelp(this, HelpId.TroubleshootingStorage),
                () => MaxNumberOfDays);

            var controls = new List<IStorageControlViewModel>();
            foreach (var factory in storageControlFactories)
            {
                var control = await factory.TryCreateAsync(parameters);
                if (control != null)
                {
                    controls.Add(control);
                }
            }

            StorageControls = controls;
            SelectedStorageControl = controls.FirstOrDefault(c => c.IsStorageUsed()) ?? controls.FirstOrDefault();
        }

        /// <summary>
        /// With no panel there is nothing to apply and the dialog just closes.
        /// </summary>
        protected override bool OnOk()
        {
            return SelectedStorageControl?.FinishStorageConfiguration() ?? true;
        }
    }
}
