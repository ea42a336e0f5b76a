/*
 * Carries the grid size, window commands and selected cell into SplitControlViewModel. It rejects
 * null commands and zero rows or columns, so a grid always has at least one cell.
 */
using Axis.Core.Contracts;

using CameraCompanion.LiveView.FullScreen.Private;


namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
  internal class SplitControlViewModelParameters
  {
    public SplitControlViewModelParameters(FullScreenWindowCommands commands, uint currentRows, uint currentColumns,
      ISplitItemControlViewModel selectedItem)
    {
      Parameter.RequiresNotNull(commands, nameof(commands));
      Parameter.Requires(currentRows != 0, "rows cannot be less than 1");
      Parameter.Requires(currentColumns != 0, "columns cannot be less than 1");

      Commands = commands;
      CurrentRows = currentRows;
      CurrentColumns = currentColumns;
      SelectedItem = selectedItem;
    }

    public FullScreenWindowCommands Commands { get; private set;  }

    public uint CurrentRows { get; private set; }

    public uint CurrentColumns { get; private set; }

    /// <summary>
    /// May be null. The one-cell layout then falls back to the first saved camera.
    /// </summary>
    public ISplitItemControlViewModel SelectedItem { get; private set; }
  }
}
