using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareSelection;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// The members of WizardPagesProvider that its callers use.
    /// </summary>
    internal interface IWizardPagesProvider
    {

    }
}
