using Common.Settings;

namespace CameraCompanion.Configuration.ContactInformation
{
    /// <summary>
    /// Setting kept by <c>Settings.ContactInformationSetting</c>.
    /// </summary>
    internal interface IContactInformationSetting : IReadWriteSetting<ContactInformationSerializable>
    {
    }
}
