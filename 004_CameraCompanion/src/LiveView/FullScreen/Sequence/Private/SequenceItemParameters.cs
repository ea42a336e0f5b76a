/*
 * Carries the fixed inputs for one sequence tile: its camera, stream quality, the shared window
 * commands and its place in the grid. The commands and the camera must not be null.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    internal class SequenceItemParameters
    {
        public SequenceItemParameters(StreamProfileQuality quality, SequenceWindowCommands sequenceWindowCommands, Camera camera, uint actualRows, uint actualColumns, uint index)
        {
            Parameter.RequiresNotNull(sequenceWindowCommands, nameof(sequenceWindowCommands));
            Parameter.RequiresNotNull(camera, nameof(camera));

            Camera = camera;
            Quality = quality;
            Commands = sequenceWindowCommands;
            ActualRows = actualRows;
            ActualColumns = actualColumns;
            Index = index;
        }

        public Camera Camera { get; }

        public StreamProfileQuality Quality { get; }
        public SequenceWindowCommands Commands { get; }

        /// <summary>
        /// Grid size the sequence was built for, combined with Index to form the tile's identifier.
        /// </summary>
        public uint ActualRows { get; }

        public uint ActualColumns { get; }

        /// <summary>
        /// Position in the camera list for the grid, counting EmptyCamera slots, so the indexes of
        /// real tiles can have gaps.
        /// </summary>
        public uint Index { get; }
    }
}
