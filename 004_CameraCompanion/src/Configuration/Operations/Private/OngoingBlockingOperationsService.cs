/*
 * Keeps a lock-guarded registry of the serial numbers of devices that have a blocking operation in
 * progress, and can tell the user about them. Add, Remove and the queries all take the same lock.
 * Because the collection keeps duplicates, overlapping operations on one device each hold their
 * own entry. ShowOngoingBlockingOperationsDialog takes a snapshot of the serials, looks up their
 * names and shows a message box listing them; its result tells the caller whether that dialog was
 * shown.
 */
namespace CameraCompanion.Configuration.Operations.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using CameraCompanion.Devices;

    [SingleInstance]
    internal class OngoingBlockingOperationsService : IOngoingBlockingOperationsService
    {
        private readonly IDeviceService deviceService;
        private readonly IViewService viewService;

        private readonly object ongoingBlockingOperationsLock = new object();
        /// <summary>
        /// Entries are not unique: adding a serial twice stores it twice, and Remove drops only one
        /// occurrence. A device therefore counts as busy until every Add has been matched by a
        /// Remove.
        /// </summary>
        private readonly Collection<string> devicesWithOngoingBlockingOperations = new Collection<string>();

        public OngoingBlockingOperationsService(IDeviceService deviceService, IViewService viewService)
        {
            this.deviceService = deviceService;
            this.viewService = viewService;
        }

        public void Add(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            lock (this.ongoingBlockingOperationsLock)
            {
                this.devicesWithOngoingBlockingOperations.Add(serialNumber);
            }
        }

        public void Remove(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            lock (this.ongoingBlockingOperationsLock)
            {
                this.devicesWithOngoingBlockingOperations.Remove(serialNumber);
            }
        }

        public bool HasOngoingOperation(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            lock (this.ongoingBlockingOperationsLock)
            {
                return this.devicesWithOngoingBlockingOperations.Contains(s => s == serialNumber);
            }
        }

        public bool ShowOngoingBlockingOperationsDialog()
        {
            List<string> serialNumbers;

            lock (this.ongoingBlockingOperationsLock)
            {
                // The distinct copy is taken under the lock. The lock is released before the name
                // lookup and the message box, so other threads can add or remove entries in the
                // meantime.
                serialNumbers = this.devicesWithOngoingBlockingOperations.Distinct().ToList();
            }

            var deviceNames = this.deviceService.GetNamesForDevices(serialNumbers);
            // Returns false without showing a dialog when the lookup yields no names.
            if (!deviceNames.Any())
            {
                return false;
            }

            Log.Info($"Showing ongoing blocking operation dialog. Cancel application close request.");

            // Message layout: the resource text, a newline, then one device name per line.
            var builder = new StringBuilder(Properties.Resources.OngoingMaintenanceOperationsDialogMessage + "\n");

            foreach (var deviceName in deviceNames)
            {
                builder.AppendLine(deviceName);
            }

            this.viewService.ShowMessageBox(builder.ToString(), Properties.Resources.OngoingMaintenanceOperationsDialogCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

            return true;
        }
    }
}
