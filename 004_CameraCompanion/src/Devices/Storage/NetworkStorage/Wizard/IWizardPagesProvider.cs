using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareSelection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// The members of WizardPagesProvider that its callers use.
    /// </summary>
    internal interface IWizardPagesProvider
    {
        /// <summary>
        /// The wizard's pages in order; a page calls navigateTriggeredAction to move on by itself and
        /// pageChangedAction when what it allows has changed.
        /// </summary>
        IReadOnlyList<IWizardPage> GetPages(Func<Task> navigateTriggeredAction, Action pageChangedAction, bool someCamerasRequireAcr);
    }
}
