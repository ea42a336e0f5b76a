/*
 * Describes one camera export entry with a settable exporting flag and an event raised on export
 * state changes.
 */
using System;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Export
{
    internal interface IExportItem
    {
        event EventHandler<EventArgs> ExportStateChanged;
        Camera Camera { get; set; }
        string CameraName { get; }
        bool IsExporting { get; set; }
    }
}
