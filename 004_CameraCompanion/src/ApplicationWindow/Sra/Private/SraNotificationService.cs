/*
 * Stores, under the current user's registry key, whether the discontinuation notification has been
 * shown.
 */
using Common.OS;

namespace CameraCompanion.ApplicationWindow.Sra.Private
{
    internal class SraNotificationService : ISraNotificationService
    {
        private const string HasShownRegistryKey = "Software\\Axis Communications\\ObbeVia";
        private const string HasShownRegistryValue = "SraDiscontinuedNotificationShown";
    
        private readonly IRegistryReader registryReader;
        private readonly IRegistryWriter registryWriter;

        public SraNotificationService(IRegistryReader registryReader, IRegistryWriter registryWriter)
        {
            this.registryReader = registryReader;
            this.registryWriter = registryWriter;
        }

        public bool HasShown
        {
            // Counts as shown only when the stored value equals 3. A missing value or any other
            // value reads as not shown.
            get => registryReader.ReadCurrentUser(HasShownRegistryKey, HasShownRegistryValue) is 3;
            set
            {
                // Assigning false writes nothing, so once the flag is set it cannot be cleared
                // through this property.
                if (value)
                {
                    registryWriter.WriteToCurrentUser(HasShownRegistryKey, HasShownRegistryValue, 3);
                }
            }
        }
    }
}
