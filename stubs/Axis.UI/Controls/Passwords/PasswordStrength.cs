// Stand-in for the maker's Axis.UI password controls: how strong an entered password is.
namespace Axis.UI.Controls.Passwords
{
    public enum PasswordStrength
    {
        NoPassword,
        Weak,
        Fair,
        Good,
        Strong,
    }
}
