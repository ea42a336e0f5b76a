/*
 * Runs device operations as maintenance on one device and reports success as a bool. One overload
 * also passes cameras with configuration errors to a callback.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations
{
	public interface IMaintenanceOperationService
	{
		bool ShowOngoingMaintenanceOperationsDialog();
		Task<bool> RunMaintenanceOperationsAsync(Device device, params IDeviceOperation[] deviceOperationsToExecute);
		Task<bool> RunMaintenanceOperationsAsync(Device device, System.Action<IEnumerable<Camera>> onConfigurationErrorAction, params IDeviceOperation[] deviceOperationsToExecute);
	}
}
