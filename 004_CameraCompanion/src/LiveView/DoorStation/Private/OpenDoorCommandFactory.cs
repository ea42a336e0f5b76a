/*
 * Hands out one cached unlock command per door station serial number and drops it once no camera
 * left in the camera service has that serial. CreateCommand builds an AsyncCommand on the first
 * request for a serial. Running it calls the door control service, asks the command manager
 * service to re-query commands and logs the result. RemoveCommand runs on each Removed camera
 * collection change, through the subscription made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Devices;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// Factory which will create an IAsyncCommand used to unlock the door of
    /// a Door Station
    /// </summary>
    [SingleInstance]
    internal class OpenDoorCommandFactory : IOpenDoorCommandFactory
    {
        /// <summary>
        /// Keyed by serial number, so repeated CreateCommand calls for one device return the same
        /// command instance.
        /// </summary>
        private readonly IDictionary<string, IAsyncCommand> commands;

        private readonly ICameraService cameraService;

        private readonly IDoorControlService doorControlService;

        private readonly ICommandManagerService commandManagerService;

        public OpenDoorCommandFactory(
            ICameraService cameraService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            IDoorControlService doorControlService,
            ICommandManagerService commandManagerService)
        {
            this.commands = new Dictionary<string, IAsyncCommand>();

            this.cameraService = cameraService;
            this.doorControlService = doorControlService;
            this.commandManagerService = commandManagerService;

            cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(c => c.Action == CameraCollectionChangeAction.Removed)
                .Subscribe(RemoveCommand);
        }


        /// <summary>
        /// Create the command used to unlock the door on a Door Station
        /// </summary>
        /// <param name="serialNumber">Device to control door on</param>
        /// <returns>IAsyncCommand which when run will attempt to unlock the door</returns>
        public IAsyncCommand CreateCommand(string serialNumber)
        {
            if (!this.commands.TryGetValue(serialNumber, out var command))
            {
                // The lambda captures only the serial number, so the device and port lookup
                // happens each time the command runs.
                command = new AsyncCommand(() => UnlockDoorAsync(serialNumber));
                this.commands[serialNumber] = command;
            }

            return command;
        }

        private async Task UnlockDoorAsync(string serialNumber)
        {
            var openDoor = await this.doorControlService.OpenDoorAsync(serialNumber);

            // Runs after success and failure alike, so command state is re-queried once the
            // attempt ends.
            this.commandManagerService.InvalidateRequerySuggested();

            if (openDoor)
            {
                Log.Info($"Unlocked door on {serialNumber}");
            }
            else
            {
                Log.Warn($"Failed to unlock door on {serialNumber}");
            }
        }

        private void RemoveCommand(CameraCollectionChangeNotification notification)
        {
            foreach (var removedCamera in notification.Cameras)
            {
                // We may have connected to a site more than once.
                if (cameraService.Cameras.All(cam => cam.SerialNumber != removedCamera.SerialNumber))
                {
                    // Example: if one serial is present twice after connecting to a site twice and
                    // one copy is removed, the other copy still matches and the command is kept.
                    // The command goes only with the last copy.
                    this.commands.Remove(removedCamera.SerialNumber);
                }
            }
        }
    }
}
