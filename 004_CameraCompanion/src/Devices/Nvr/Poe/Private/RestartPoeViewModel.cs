/*
 * View model behind the PoE restart action for the selected recorder: it decides whether
 * restarting is allowed and offers the port numbers a user can pick. Whether restarting is allowed
 * comes from the device command service, which is given the configurability and connection
 * predicates. UpdateCanRestartAsync reads that answer, then fills Ports from the cached NVR
 * capabilities. The restart command takes one of those port numbers and hands it, with the current
 * selection, to the restart service without waiting for the result.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Messaging;
using Axis.UI.Mvvm;
using Axis.UI.Mvvm.ConcurrentObservableCollection;
using CameraCompanion.Common.UI;
using CameraCompanion.Common.UI.Commands;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Core;
using CameraCompanion.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CameraCompanion.Devices.Nvr.Poe.Private
{
    [SingleInstance]
    class RestartPoeViewModel : ViewModelBase, IRestartPoeViewModel
    {
        private readonly IDeviceSelectionService deviceSelectionService;
        private readonly IRestartPoeService restartPoeService;
        private readonly INvrCapabilitiesCache nvrCapabilitiesCache;
        private readonly IDeviceCommandService deviceCommandService;
        private readonly IProductTypeService productTypeService;
        /// <summary>
        /// Holds 1-based port numbers as uint. RestartPoe accepts only a uint parameter, so these
        /// items can be passed straight to the command.
        /// </summary>
        public IConcurrentObservableCollection<UInt32> Ports { get; } = new ConcurrentObservableCollection<UInt32>();

        public RestartPoeViewModel(IDeviceSelectionService deviceSelectionService, IRestartPoeService restartPoeService, INvrCapabilitiesCache nvrCapabilitiesCache, IDeviceCommandService deviceCommandService, IProductTypeService productTypeService)
        {
            this.deviceSelectionService = deviceSelectionService;
            this.restartPoeService = restartPoeService;
            this.nvrCapabilitiesCache = nvrCapabilitiesCache;
            this.deviceCommandService = deviceCommandService;
            this.productTypeService = productTypeService;

            RestartPoeCommand = new RelayCommand(RestartPoe);

            // The update is registered with the command service and also run once here. This
            // computes CanRestart and Ports at construction instead of leaving them false and
            // empty until the service invokes the action. FailOnFaulted lets both calls run
            // without being awaited.
            deviceCommandService.RegisterPredicates(CommandPredicates.DeviceIsConfigurable, CommandPredicates.CameraIsConfigurable, CommandPredicates.ConnectionStatusOkNoMaintenance);
            deviceCommandService.RegisterAction(() => UpdateCanRestartAsync().FailOnFaulted());

            UpdateCanRestartAsync().FailOnFaulted();
        }

        public bool CanRestart
        {
            get => Get<bool>();
            private set => Set(value);
        }

        public ICommand RestartPoeCommand { get; }

        /// <summary>
        /// Rebuilds Ports from scratch on every call. Ports stays empty unless the device is
        /// configurable, a selection exists, it is an PritaRo and its capabilities are cached.
        /// </summary>
        private async Task UpdateCanRestartAsync()
        {
            // CanRestart is set before Ports is cleared and refilled, so it can already read true
            // while the port list is still empty during the awaits below.
            CanRestart = this.deviceCommandService.CanExecute();

            this.Ports.Clear();
            if (CanRestart && this.deviceSelectionService.TryGet(out var selectedSerialNumber) && await this.productTypeService.GetAsync(selectedSerialNumber) == CameraCompanion.Devices.ProductInfo.ProductType.PritaRo)
            {
                var nvrCapability = await this.nvrCapabilitiesCache.TryGetAsync(selectedSerialNumber);

                if (nvrCapability != null)
                {
                    // Ports are numbered from 1: a MaxDevices of 4 yields 1, 2, 3, 4, and 0 leaves
                    // the list empty.
                    for (var i = 0U; i < nvrCapability.MaxDevices; ++i)
                    {
                        this.Ports.Add(i + 1);
                    }
                }
                else
                {
                    Log.Warn($"Unable to retrieve information from cache for {selectedSerialNumber}.");
                }
            }
        }

        private void RestartPoe(object portNumber)
        {
            Log.Info($"ControlEvent - Restart PoE");
            // A parameter that is not a boxed uint, such as an int or null, is ignored without any
            // message. The same happens when nothing is selected.
            if (portNumber is uint value)
            {
                if (this.deviceSelectionService.TryGet(out var selectedSerialNumber))
                {
                    // Started without awaiting and with no cancellation token, so the command
                    // returns at once and any failure is left to FailOnFaulted.
                    this.restartPoeService.RestartPoeAsync(selectedSerialNumber, value, default).FailOnFaulted();
                }
            }
        }
    }
}
