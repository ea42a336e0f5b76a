/*
 * Bundles what the full-screen window binds to: five commands fixed at construction and two values
 * read through delegates.
 */
using System;
using System.Windows.Input;
using Axis.Core.Contracts;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class FullScreenWindowCommands
    {
        /// <summary>
        /// Both delegates run on every property read. The window therefore sees the current row
        /// count and quality choice, not values captured when this object was built.
        /// </summary>
        private readonly Func<uint> numberOfRows;
        private readonly Func<bool> isHighQualitySelected;

        public FullScreenWindowCommands(ICommand showSplitCommand, ICommand exitCommand, ICommand toggleShowSequenceCommand, ICommand changeStretchModeCommand, ICommand changeStreamQualityCommand, Func<bool> isHighQualitySelected, Func<uint> numberOfRows)
        {
            Parameter.RequiresNotNull(showSplitCommand);
            Parameter.RequiresNotNull(exitCommand);
            Parameter.RequiresNotNull(toggleShowSequenceCommand);
            Parameter.RequiresNotNull(changeStretchModeCommand);
            Parameter.RequiresNotNull(numberOfRows);
            ShowSplitCommand = showSplitCommand;
            ExitCommand = exitCommand;
            ToggleShowSequenceCommand = toggleShowSequenceCommand;
            ChangeStretchModeCommand = changeStretchModeCommand;
            ChangeStreamQualityCommand = changeStreamQualityCommand;
            this.isHighQualitySelected = isHighQualitySelected;
            this.numberOfRows = numberOfRows;
        }

        /// <summary>
        /// Each command is assigned once in the constructor, and the private setters keep it from
        /// being replaced later.
        /// </summary>
        public ICommand ShowSplitCommand { get; private set; }

        public ICommand ExitCommand { get; private set; }

        public ICommand ToggleShowSequenceCommand { get; private set; }

        public ICommand ChangeStretchModeCommand { get; private set; }

        public ICommand ChangeStreamQualityCommand { get; private set; }

        public bool IsHighQualitySelected
        {
            get { return isHighQualitySelected.Invoke(); }
        }

        public uint NumberOfRows
        {
            get { return numberOfRows.Invoke(); }
        }
    }
}
