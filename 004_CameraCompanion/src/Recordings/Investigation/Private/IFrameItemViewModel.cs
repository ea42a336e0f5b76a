/*
 * One frame entry in the viewer: its bitmap, frame time, position and offset text, time and
 * tooltip texts, and a command to navigate to that frame.
 */
using Axis.UI.Mvvm;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace CameraCompanion.Recordings.Investigation.Private
{
    internal interface IFrameItemViewModel : IViewModelBase, INotifyPropertyChanged
    {
        ICommand NavigateToFrameCommand { get; }
        BitmapSource Frame { get; }
        DateTime FrameTime { get; }
        int Position { get; }
        string PositionOffsetText { get; }
        bool HasImageFrame { get; }
        string TimeText { get; }
        string ToolTipText { get; }
    }
}
