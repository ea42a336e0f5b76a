/*
 * Keeps the application password either only in memory or, when the stored SavePassword flag is
 * set, in the persisted setting, encrypted for the current user by stringProtector. That flag
 * decides which source Password reads and how SetPassword writes.
 */
using Axis.Core.Contracts;
using Common.Settings;

namespace CameraCompanion.Sites.Access.Password
{
    internal class PasswordService : IPasswordService
    {
        private readonly IPasswordSetting storedPassword;

        private readonly IStringProtector stringProtector;

        private string inMemoryPassword;

        public PasswordService(IPasswordSetting storedPassword, IStringProtector stringProtector)
        {
            storedPassword.RequiresNotNull("storedPassword");
            stringProtector.RequiresNotNull("stringProtector");

            this.storedPassword = storedPassword;
            this.stringProtector = stringProtector;
            this.inMemoryPassword = string.Empty;
        }

        public string Password
        {
            get
            {
                // With saving off the stored text is ignored; with saving on the in-memory copy is
                // ignored and the stored text is decrypted on every read.
                if (!storedPassword.Value.SavePassword)
                {
                    return inMemoryPassword;
                }

                return stringProtector.UnprotectWithCurrentUser(storedPassword.Value.Password);
            }
        }

        public bool SavePassword
        {
            get
            {
                return storedPassword.Value.SavePassword;
            }
        }

        /// <summary>
        /// Writes only when the password or the flag differs. The comparison goes through Password,
        /// so with saving on it decrypts first. The in-memory copy is updated either way, and with
        /// saving off the stored text is cleared.
        /// </summary>
        public void SetPassword(string password, bool savePassword)
        {
            if (password != this.Password ||
                savePassword != this.SavePassword)
            {
                this.inMemoryPassword = password;
                var passwordSerializable = new PasswordSerializable
                {
                    SavePassword = savePassword,
                    Password = savePassword ? stringProtector.ProtectWithCurrentUser(password) : string.Empty,
                };
                storedPassword.Value = passwordSerializable;
            }
        }

        /// <summary>
        /// Stores an empty password with saving off and leaves inMemoryPassword unchanged, so
        /// Password then returns the in-memory copy.
        /// </summary>
        public void ResetSavedPassword()
        {
            this.storedPassword.Value = new PasswordSerializable();
        }

        public void ResetInMemoryPassword()
        {
            this.inMemoryPassword = string.Empty;
        }
    }
}
