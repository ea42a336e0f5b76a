/*
 * Vmd1 config control view-model that adds a sensitivity picker, given as level-to-label pairs
 * with a selected pair, and exclude-area visibility.
 */
using System.Collections.Generic;
using System.ComponentModel;
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal interface IVmd1ConfigControlViewModel : IVmdConfigControlViewModel, INotifyPropertyChanged
    {
        Dictionary<MotionDetectionSensitivity, string> VideoMotionSensitivities { get; }
        KeyValuePair<MotionDetectionSensitivity, string> SelectedVideoMotionSensitivity { get; set; }
        bool IsExcludeAreaVisible { get; set; }
    }
}
