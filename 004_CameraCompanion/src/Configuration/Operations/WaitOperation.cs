/*
 * Wraps a parameterless asynchronous delegate so it can run as a step for either a device or a
 * camera; the subject is used only in the log message. Non-fatal exceptions from the awaited task
 * are logged as warnings and swallowed. A failure in what is being waited on therefore still lets
 * the step finish normally.
 */
namespace CameraCompanion.Configuration.Operations
{
    using System;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using CameraCompanion.Devices;
    using CameraCompanion.Cameras;

    public class WaitOperation : IWaitOperation
    {
        private readonly Func<Task> task;

        public WaitOperation(Func<Task> task, string operationDescription = "")
        {
            Parameter.RequiresNotNull(task, nameof(task));
            this.task = task;
            this.Description = operationDescription;
        }

        public string Description { get; }

        public async Task RunAsync(Device subject)
        {
            try
            {
                await this.task.Invoke();
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Error occurred while waiting for another devices operation. {subject}.");
            }
        }

        public async Task RunAsync(Camera subject)
        {
            try
            {
                await this.task.Invoke();
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Error occurred while waiting for another camera operation. {subject}.");
            }
        }

        public override string ToString()
        {
            // Invariant formatting keeps the text independent of culture: Wait operation for
            // TargetType.MethodName.
            return FormattableString.Invariant($"Wait operation for {this.task.Target.GetType().Name + "." + this.task.Method.Name}.");
        }
    }
}
