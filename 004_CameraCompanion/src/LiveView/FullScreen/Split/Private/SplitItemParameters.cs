/*
 * Holds what one grid cell needs to start: stream quality, window commands, the whole grid's size,
 * the cell's position and an optional first camera. Commands must not be null. No property can be
 * changed from outside, so a cell's parameters stay as they were built.
 */
using Axis.Core.Contracts;

using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion;

using Camera = CameraCompanion.Cameras.Camera;


namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    internal class SplitItemParameters
    {
        public SplitItemParameters(StreamProfileQuality quality, FullScreenWindowCommands fullScreenWindowCommands,
            uint actualRows, uint actualColumns, uint index, Camera initialCamera = null)
        {
            Parameter.RequiresNotNull(fullScreenWindowCommands, nameof(fullScreenWindowCommands));

            // Null for empty cells, which SplitControlViewModel creates by leaving this argument
            // out. Such a cell starts with no camera.
            InitialCamera = initialCamera;
            Quality = quality;
            Commands = fullScreenWindowCommands;
            ActualRows = actualRows;
            ActualColumns = actualColumns;
            Index = index;
        }

        public Camera InitialCamera { get; private set; }

        public StreamProfileQuality Quality { get; private set; }

        public FullScreenWindowCommands Commands { get; private set;}

        /// <summary>
        /// Describes the whole grid, not this cell, so every cell of one grid gets the same rows
        /// and columns.
        /// </summary>
        public uint ActualRows { get; }

        public uint ActualColumns { get; }

        /// <summary>
        /// Position of the cell in the grid; empty cells follow the camera cells, so it is unique
        /// across the grid.
        /// </summary>
        public uint Index { get; }
    }
}
