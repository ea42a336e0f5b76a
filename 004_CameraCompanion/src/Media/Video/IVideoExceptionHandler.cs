/*
 * Maps a video element exception, or an invalid-operation exception, to an ActualState error
 * value.
 */
using System;
using AxisVideoElementLib;

namespace CameraCompanion.Media.Video
{
    internal interface IVideoExceptionHandler
    {
        ActualState GetErrorStateForException(AxisVideoException videoException);

        ActualState GetErrorStateForException(InvalidOperationException exception);
    }
}
