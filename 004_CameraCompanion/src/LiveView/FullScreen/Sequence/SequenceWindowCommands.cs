/*
 * Groups the commands that the sequence window and each of its items bind to, so one instance can
 * be handed through SequenceControlViewModel into every SequenceItemParameters. Only the first
 * four commands are null-checked; ChangeStreamQualityCommand and the low-resolution callback are
 * stored as given. IsLowResolutionMode calls the callback on every read, so it returns the
 * caller's current answer rather than a value captured at construction.
 */
using System;
using System.Windows.Input;
using Axis.Core.Contracts;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    internal class SequenceWindowCommands
    {
        private readonly Func<bool> isLowResolutionMode;

        public SequenceWindowCommands(ICommand showSplitCommand, ICommand exitCommand, ICommand toggleShowSequenceCommand, ICommand changeStretchModeCommand, ICommand changeStreamQualityCommand, Func<bool> isLowResolutionMode)
        {
            Parameter.RequiresNotNull(showSplitCommand);
            Parameter.RequiresNotNull(exitCommand);
            Parameter.RequiresNotNull(toggleShowSequenceCommand);
            Parameter.RequiresNotNull(changeStretchModeCommand);

            ShowSplitCommand = showSplitCommand;
            ExitCommand = exitCommand;
            ToggleShowSequenceCommand = toggleShowSequenceCommand;
            ChangeStretchModeCommand = changeStretchModeCommand;
            ChangeStreamQualityCommand = changeStreamQualityCommand;
            this.isLowResolutionMode = isLowResolutionMode;
        }

        public ICommand ShowSplitCommand { get; private set; }

        public ICommand ExitCommand { get; private set; }

        public ICommand ToggleShowSequenceCommand { get; private set; }

        public ICommand ChangeStretchModeCommand { get; private set; }

        public ICommand ChangeStreamQualityCommand { get; private set; }

        public bool IsLowResolutionMode => isLowResolutionMode();
    }
}
