/*
 * Declares the add/edit contact information dialog. Company name, details text and picture path
 * are the settable inputs. Title, image source and the four Visibility values are read-only. Four
 * commands cover preview, clearing, and picture selection and removal.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.ContactInformation
{
    internal interface IAddEditContactInformationViewModel : IExtendedDialogViewModelBase
    {
        ICommand PreviewCommand { get; }

        ICommand ClearCommand { get; }

        ICommand SelectPictureCommand { get; }

        ICommand RemovePictureCommand { get; }

        string Title { get; }

        string CompanyName { get; set; }

        string ContactInformationDetails { get; set; }

        string PictureFilePath { get; set; }

        ImageSource ContactInformationImageSource { get; }

        Visibility AddButtonVisibility { get; }

        Visibility RemovePictureVisibility { get; }

        Visibility CompanyNamePromptVisibility { get; }

        Visibility ContactInformationDetailsPromptVisibility { get; }
    }
}
