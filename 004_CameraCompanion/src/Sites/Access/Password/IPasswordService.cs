/*
 * Holds a password in memory together with a flag for whether it is saved. The saved copy and the
 * in-memory copy are reset separately.
 */
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Sites.Access.Password {
    [SingleInstance]
    public interface IPasswordService {
        string Password { get; }
        bool SavePassword { get; }

        void SetPassword(string password, bool savePassword);
        void ResetSavedPassword();
        void ResetInMemoryPassword();
    }
}
