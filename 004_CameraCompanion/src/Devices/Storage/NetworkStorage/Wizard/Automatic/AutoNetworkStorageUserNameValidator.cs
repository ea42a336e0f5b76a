using System.Linq;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic
{
    /// <summary>
    /// A NAS user name must be given and must not hold characters that SMB user names reject.
    /// </summary>
    internal class AutoNetworkStorageUserNameValidator : IValidationRule
    {
        private const string InvalidCharacters = "\"/\\[]:;|=,+*?<>";

        public string ErrorMessage => Resources.AddCamera_InvalidName;

        public bool Validate(object value)
        {
            var userName = value as string;
            return !string.IsNullOrWhiteSpace(userName) && !userName.Any(c => InvalidCharacters.Contains(c));
        }
    }
}
