namespace Common.Commands
{
    using System.Threading.Tasks;
    using Axis.UI.Mvvm;

    /// <summary>
    /// A class to wrap an async method in a command. Use this over <see cref="AsyncCommand"/> when you want to be able to inherit.
    /// </summary>
    public abstract class AsyncCommandBase : CommandBase, IAsyncCommand
    {
        /// <inheritdoc/>
        public abstract Task ExecuteAsync(object parameter = null);

        /// <inheritdoc/>
        public override void ExecuteCommand(object parameter = null) =>
            ExecuteAsync(parameter).FailOnFaulted();
    }
}
