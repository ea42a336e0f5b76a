namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
}
