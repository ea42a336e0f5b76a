/*
 * Writes metadata into a native attribute store: camera-based ASF file attributes, and separately
 * the recording start time.
 */
using AXISFILEWRITERLib;
using CameraCompanion.Cameras;
using System;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IFileAttributesWriter
    {
        void WriteAttributes(IAxisAttributeStore attributeStore, Camera camera, AsfFileAttributes fileAttributes);
        void WriteStartTimeAttribute(IAxisAttributeStore attributeStore, DateTime startTime);
    }
}
