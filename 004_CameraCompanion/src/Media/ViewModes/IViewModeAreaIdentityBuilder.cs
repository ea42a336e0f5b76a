/*
 * Builds string area identifiers, either from grid rows, columns and index or from a camera id.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.ViewModes
{
    internal interface IViewModeAreaIdentityBuilder
    {
        string ToSplitAndSequenceIdentifier(uint rows, uint columns, uint index);

        string ToGlobalIdentifier(CameraId cameraId);
    }
}
