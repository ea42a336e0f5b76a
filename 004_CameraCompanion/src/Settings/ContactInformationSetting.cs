/*
 * Application-level setting holding contact information, starting from a
 * ContactInformationSerializable made with its parameterless constructor.
 */
using CameraCompanion.Configuration.ContactInformation;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class ContactInformationSetting : ApplicationSetting<ContactInformationSerializable>, IContactInformationSetting
    {
        public ContactInformationSetting() : base(new ContactInformationSerializable())
        {
        }
    }
}
