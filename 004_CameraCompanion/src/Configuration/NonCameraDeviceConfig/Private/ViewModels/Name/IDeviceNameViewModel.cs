using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Name
{
    /// <summary>
    /// Declares an editable device name with an async change command. Dispose is declared directly
    /// rather than through IDisposable, so a using statement cannot take it.
    /// </summary>
    internal interface IDeviceNameViewModel
    {
        string Name { get; set; }

        IAsyncCommand ChangeNameCommand { get; }

        void Dispose();
    }
}
