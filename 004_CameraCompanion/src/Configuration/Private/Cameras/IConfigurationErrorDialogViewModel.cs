using Axis.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.Configuration.Private.Cameras
{
    /// <summary>
    /// The members of ConfigurationErrorDialogViewModel that its callers use.
    /// </summary>
    internal interface IConfigurationErrorDialogViewModel
    {

    }
}
