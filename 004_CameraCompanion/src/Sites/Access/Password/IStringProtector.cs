/*
 * Declares protecting text and reversing that protection, scoped either to the current user or to
 * the local computer.
 */
namespace CameraCompanion.Sites.Access.Password {
    public interface IStringProtector {
        string ProtectWithCurrentUser(string unprotectedText);
        string ProtectWithLocalComputer(string unprotectedText);
        string UnprotectWithLocalComputer(string protectedText);
        string UnprotectWithCurrentUser(string protectedText);
    }
}
