/*
 * Builds the LED action rule name for a given disk id.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface ILedActionRuleNameBuilder
{
    string GetLedActionRuleName(string diskId);
}
