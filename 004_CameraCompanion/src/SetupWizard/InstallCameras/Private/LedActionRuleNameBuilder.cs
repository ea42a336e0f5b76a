using Common.Settings;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Names a disk's status LED rule from the LED rule name setting and the disk id, so the name
    /// contains both: the action rule filterer finds LED rules by the setting and the status
    /// installation tells them apart by the disk id.
    /// </summary>
    internal class LedActionRuleNameBuilder : ILedActionRuleNameBuilder
    {
        private readonly ILedActionRuleNameSetting ledActionRuleNameSetting;

        public LedActionRuleNameBuilder(ILedActionRuleNameSetting ledActionRuleNameSetting)
        {
            this.ledActionRuleNameSetting = ledActionRuleNameSetting;
        }

        public string GetLedActionRuleName(string diskId) => $"{ledActionRuleNameSetting.Value}_{diskId}";
    }
}
