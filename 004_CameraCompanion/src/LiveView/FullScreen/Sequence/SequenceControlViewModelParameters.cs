/*
 * Checks and carries the constructor inputs for SequenceControlViewModel: the shared window
 * commands and a grid of at least two rows and two columns. Rows and columns are the grid passed
 * to GetCameras and used in each item's identifier.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    internal class SequenceControlViewModelParameters
    {
        public SequenceControlViewModelParameters(SequenceWindowCommands sequenceWindowCommands, uint rows, uint columns)
        {
            Parameter.RequiresNotNull(sequenceWindowCommands);
            Parameter.Requires(rows > 1, "rows cannot be less than 2");
            Parameter.Requires(columns > 1, "columns cannot be less than 2");

            SequenceWindowCommands = sequenceWindowCommands;
            Rows = rows;
            Columns = columns;
        }

        public SequenceWindowCommands SequenceWindowCommands { get; }

        public uint Rows { get; }

        public uint Columns { get; }
    }
}
