/*
 * Builds string keys for view mode areas. The split-and-sequence key is formatted invariantly from
 * grid size and index, so rows 2, columns 3 and index 4 give "2x3_4". The global key is the camera
 * id's string form.
 */
using CameraCompanion.Cameras;
using System;

namespace CameraCompanion.Media.ViewModes.Private
{
    class ViewModeAreaIdentityBuilder : IViewModeAreaIdentityBuilder
    {
        public string ToSplitAndSequenceIdentifier(UInt32 rows, UInt32 columns, UInt32 index)
        {
            return FormattableString.Invariant($"{rows}x{columns}_{index}");
        }

        public string ToGlobalIdentifier(CameraId cameraId)
        {
            return cameraId.ToString();
        }
    }
}
