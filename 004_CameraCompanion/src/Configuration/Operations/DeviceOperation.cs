/*
 * Wraps an asynchronous delegate over a Device as an IDeviceOperation. Unlike the camera
 * operations, it carries a description supplied by the caller, which defaults to an empty string.
 * RunAsync simply invokes the delegate and returns its task.
 */
namespace CameraCompanion.Configuration.Operations
{
    using System;
    using System.Threading.Tasks;

    using CameraCompanion.Devices;

    public class DeviceOperation : IDeviceOperation
    {
        private readonly Func<Device, Task> operationProvider;

        public DeviceOperation(Func<Device, Task> operationProvider, string operationDescription = "")
        {
            this.operationProvider = operationProvider;
            this.Description = operationDescription;
        }

        public string Description { get; }

        public Task RunAsync(Device subject)
        {
            return this.operationProvider.Invoke(subject);
        }

        public override string ToString()
        {
            // The text is TargetType.MethodName and does not depend on Description.
            return this.operationProvider.Target.GetType().Name + "." + this.operationProvider.Method.Name;
        }
    }
}
