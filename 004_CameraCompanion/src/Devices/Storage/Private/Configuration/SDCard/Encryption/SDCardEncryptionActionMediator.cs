/*
 * Holds the chosen SD card encryption action in one shared instance, so a value stored through the
 * setter interface is what the getter interface returns; until a value is set, the getter returns
 * the type's default.
 */
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
    [SingleInstance]
    class SDCardEncryptionActionMediator : ISDCardEncryptionActionSetter, ISDCardEncryptionActionGetter
    {
        private EncryptionAction encryptionActionInternal;

        public void SetSDCardEncryptionAction(EncryptionAction encryptionAction)
        {
            encryptionActionInternal = encryptionAction;
        }

        public EncryptionAction GetSDCardEncryptionAction()
        {
            return encryptionActionInternal;
        }
    }
}
