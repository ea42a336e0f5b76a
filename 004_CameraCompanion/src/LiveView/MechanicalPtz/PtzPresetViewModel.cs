using System;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    /// <summary>
    /// One PTZ preset of the current camera, by name, with the command that moves the camera to it.
    /// </summary>
    internal class PtzPresetViewModel
    {
        public PtzPresetViewModel(string presetName, Action<string> gotoPreset)
        {
            PresetName = presetName;
            GotoPresetCommand = new RelayCommand(() => gotoPreset(presetName));
        }

        public string PresetName { get; }

        public ICommand GotoPresetCommand { get; }
    }
}
