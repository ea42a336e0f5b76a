/*
 * Encodes raw image memory of a given length, width and height into JPEG bytes.
 */
using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IJpegEncoder
    {
        byte[] Encode(IntPtr buffer, int bufferLength, int imageWidth, int imageHeight);
    }
}
