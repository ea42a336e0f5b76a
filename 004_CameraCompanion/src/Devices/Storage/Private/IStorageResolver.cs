/*
 * Picks the default disk id for a wizard camera, given the device's existing action rules.
 */
using System.Collections.Generic;
using Axis.Vapix.ActionRules;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.Private
{
	internal interface IStorageResolver
	{
		string GetDefaultDiskId(WizardCamera wizardCamera, IList<ActionRule> deviceActionRules);
	}
}
