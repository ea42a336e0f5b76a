/*
 * Declares the operator or viewer account dialog: title, information text, account type, an
 * optional password with confirmation, and whether Ptz may be used.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Sites.Access.User.Private {
    internal interface IAccountDialogViewModel : IExtendedDialogViewModelBase {
        string DialogTitle { get; }
        string InformationText { get; }
        AccountType AccountType { get; }

        bool IsUsingPassword { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }

        bool CanUsePtz { get; set; }
    }
}
