namespace Common.Commands
{
    using System;
    using System.Windows.Input;
    using Common.Telemetry;

    /// <summary>
    /// Base class for commands.
    /// </summary>
    public abstract class CommandBase : ICommand, ITrackedItem
    {
        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged
        {
            // The event is routed to CommandManager.RequerySuggested, so WPF re-queries CanExecute
            // globally. That event holds handlers weakly, so subscribers must keep their own
            // reference.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <inheritdoc/>
        public abstract string TrackName { get; }

        /// <inheritdoc/>
        public abstract bool CanExecute(object parameter = null);

        /// <inheritdoc/>
        public abstract void ExecuteCommand(object parameter = null);

        /// <summary>
        /// Executes the command. Wraps <see cref="ExecuteCommand"/> with tracking.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public void Execute(object parameter = null)
        {
            // Tracking happens before execution, so a command that throws is still counted.
            TrackCommand(TrackName);
            ExecuteCommand(parameter);
        }

        /// <summary>
        /// Each execution sends one Usage/CommandEvent track with the command's TrackName.
        /// </summary>
        private static void TrackCommand(string commandName)
        {
            var trackData = TrackData.Create().AddName(commandName);
            Track.Event(TelemetryCategory.Usage, TelemetryLabel.CommandEvent, trackData);
        }
    }
}
