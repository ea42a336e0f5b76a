/*
 * Splits cameras into groups asynchronously; each group arrives as a read-only list of cameras.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    internal interface IExportGroupService
    {
        Task<IEnumerable<IReadOnlyList<Camera>>> GroupAsync(IEnumerable<Camera> cameras);
    }
}
