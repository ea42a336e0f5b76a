/*
 * Confirmation dialog for restoring one device. It loads the device's product type when shown. Its
 * Yes command picks FactoryDefault when RestoreNetworkSettings is checked and Restore otherwise.
 * After closing itself, it sends PritaRo devices to the NVR restore service and opens a
 * maintenance dialog for every other product type.
 */
namespace CameraCompanion.Devices.Restore.Private
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using global::Common.Help;
    using Maintenance;
    using ProductInfo;

    internal class RestoreDeviceDialogViewModel : HelpEnabledDialogViewModelBase, IRestoreDeviceDialogViewModel
    {
        private readonly string serialNumber;
        private readonly IViewService viewService;
        private readonly Func<MaintenanceInfo, IMaintenanceDialogViewModel> maintenanceProvider;
        private readonly IDeviceService deviceService;
        private readonly IProductTypeService productTypeService;
        private readonly IRestoreNvrService restoreNvrService;

        public RestoreDeviceDialogViewModel(
            string serialNumber,
            IHelpService helpService,
            IViewService viewService,
            IDeviceService deviceService,
            IProductTypeService productTypeService,
            IRestoreNvrService restoreNvrService,
            Func<MaintenanceInfo, IMaintenanceDialogViewModel> maintenanceProvider)
            : base(HelpId.DeviceRestore, helpService)
        {
            this.serialNumber = serialNumber;
            this.viewService = viewService;
            this.maintenanceProvider = maintenanceProvider;
            this.deviceService = deviceService;
            this.productTypeService = productTypeService;
            this.restoreNvrService = restoreNvrService;

            // Yes stays disabled until OnLoadedAsync has resolved a product type other than
            // Unknown.
            this.YesCommand = new RelayCommand(this.OnYes, () => this.ProductType != ProductType.Unknown);
        }

        public ICommand YesCommand { get; }

        public ProductType ProductType
        {
            get => this.Get<ProductType>();
            set => this.Set(value);
        }

        /// <summary>
        /// The device name is looked up again each time this property is read.
        /// </summary>
        public IEnumerable<string> AffectedDevicesNames =>
            this.deviceService.GetNamesForDevices(new[] { this.serialNumber });

        public bool RestoreNetworkSettings
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            // Setting ProductType is what can enable the Yes command.
            this.ProductType = await this.productTypeService.GetAsync(this.serialNumber);
        }

        private void OnYes()
        {
            // Checking RestoreNetworkSettings selects FactoryDefault; leaving it unchecked selects
            // Restore.
            var operation = this.RestoreNetworkSettings ? MaintenanceOperation.FactoryDefault : MaintenanceOperation.Restore;
            // The dialog closes before the operation starts. The operation runs without being
            // awaited, and its faults go to FailOnFaulted.
            this.Close();
            this.ExecuteAsync(operation).FailOnFaulted();
        }

        private async Task ExecuteAsync(MaintenanceOperation operation)
        {
            if (this.ProductType == ProductType.PritaRo)
            {
                await this.restoreNvrService.RestoreAsync(this.serialNumber, operation);
            }
            else
            {
                // The maintenance dialog's view model is built from a new MaintenanceInfo, whose
                // constructor throws if the serial number is blank. The dialog is shown inside a
                // logging context.
                Log.Context(() => this.viewService.ShowDialog<MaintenanceDialog>(this.maintenanceProvider(new MaintenanceInfo(this.serialNumber, operation))));
            }
        }
    }
}
