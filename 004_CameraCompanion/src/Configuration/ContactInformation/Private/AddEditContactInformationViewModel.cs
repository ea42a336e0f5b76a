/*
 * Dialog view model for adding or editing contact information: a company name, free-text details
 * and an optional picture. The constructor loads the saved values from the contact information
 * setting and shows the picture. Commands select, remove or clear the picture and fields, or open
 * a preview built from the current, unsaved values. On OK, a changed picture is either deleted
 * (when the path was cleared) or copied into the application data folder under a fixed name, and
 * then the setting is replaced with a new serializable object. The picture file work runs in
 * background tasks that OnOk does not await, so the dialog closes before they finish.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Axis.Core.Logging;
    using Axis.Core.Threading;
    using Axis.UI.Mvvm;
    using Axis.UI.Mvvm.Validation;
    using global::Common.Help;
    using global::Common.Settings;
    using Properties;
    using LOC = Properties.Resources;

    internal class AddEditContactInformationViewModel : HelpEnabledDialogViewModelBase, IAddEditContactInformationViewModel
    {
        /// <summary>
        /// The open file dialog appends this extension when a typed file name has none.
        /// </summary>
        private const string DefualtPictureExtension = ".jpg";
        /// <summary>
        /// Base name of the copied picture in the application data folder. SavePicture keeps the
        /// source extension, so each new picture of the same type replaces the previous copy.
        /// </summary>
        private const string DefaultContactInfoFileName = "ContactInfoPicture";
        /// <summary>
        /// Word in codec names that GetImageFilter replaces with the localized files text.
        /// </summary>
        private const string Codec = "Codec";
        /// <summary>
        /// Joins the extension lists of all encoders inside the combined all-pictures entry.
        /// </summary>
        private const string PictureFileExtensionSeparator = ";";   // used in the open file dialog filter
        /// <summary>
        /// Separates display text from pattern, and each filter entry from the next.
        /// </summary>
        private const string ImageFormatSeparator = "|";            // used in the open file dialog filter

        private readonly IViewService viewService;
        /// <summary>
        /// Factory for the preview dialog's view model; ShowPreview passes it the current unsaved
        /// values.
        /// </summary>
        private readonly Func<ContactInformationViewModelData, IContactInformationViewModel> contactInformationViewModelProvider;
        private readonly IApplicationDataPath applicationDataPath;
        /// <summary>
        /// Holds the saved contact information. It is read in the constructor and by Title,
        /// compared in OnOk to detect a picture change, and replaced on OK.
        /// </summary>
        private readonly IContactInformationSetting contactInformationSetting;

        public AddEditContactInformationViewModel(
            IViewService viewService,
            IHelpService helpService,
            Func<ContactInformationViewModelData, IContactInformationViewModel> contactViewModelProvider,
            IApplicationDataPath applicationDataPath,
            IContactInformationSetting contactInformationSetting)
            : base(HelpId.AddEditSupportInformationView, helpService)
        {
            this.viewService = viewService;
            this.contactInformationViewModelProvider = contactViewModelProvider;
            this.applicationDataPath = applicationDataPath;
            this.contactInformationSetting = contactInformationSetting;

            this.SelectPictureCommand = new RelayCommand(this.SelectPicture);
            this.RemovePictureCommand = new RelayCommand(this.RemovePicture);
            this.ClearCommand = new RelayCommand(this.Clear);
            // Preview is only enabled while the company name has non-whitespace text.
            this.PreviewCommand = new RelayCommand(this.ShowPreview, () => !string.IsNullOrWhiteSpace(this.CompanyName));

            // The rule is attached to CompanyName but also reads the details and the picture path,
            // so a blank name is only an error once either of those has content.
            this.RegisterValidators(
                () => this.CompanyName,
                new ContactInformationValidator(() => this.ContactInformationDetails, () => this.PictureFilePath));

            // Each setter raises change notification for all properties, so the prompts and
            // validation reflect the loaded values.
            this.CompanyName = this.contactInformationSetting.Value.CompanyName;
            this.ContactInformationDetails = this.contactInformationSetting.Value.ContactInformationDetails;
            this.PictureFilePath = this.contactInformationSetting.Value.PictureFilePath;

            // Shows the saved picture only if its file still exists; otherwise the image stays
            // empty.
            this.SetImage();
        }

        public ICommand PreviewCommand 
        { 
            get; 
        }

        public ICommand ClearCommand
        {
            get;
        }

        public ICommand SelectPictureCommand
        {
            get;
        }

        public ICommand RemovePictureCommand
        {
            get;
        }

        public string Title
        {
            get
            {
                // Chooses between the edit and add titles from the saved setting, not from the
                // values being edited.
                return this.contactInformationSetting.Value.HasContactInformation
                    ? LOC.AddEditContactInformationViewModel_EditContactInformation
                    : LOC.AddEditContactInformationViewModel_AddContactInformation;
            }
        }

        public string CompanyName
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                this.Set(value);

                // Needed to refresh the validator
                this.NotifyAllPropertiesChanged();
            }
        }

        public string ContactInformationDetails
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                this.Set(value);

                // Needed to refresh the validator
                this.NotifyAllPropertiesChanged();
            }
        }

        public string PictureFilePath
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                this.Set(value);

                // Needed to refresh the validator
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Decoded picture shown in the dialog, or null when no picture is set or it could not be
        /// loaded; only SetImage and Clear assign it.
        /// </summary>
        public ImageSource ContactInformationImageSource
        {
            get
            {
                return this.Get<ImageSource>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// The add and remove picture controls alternate, both driven by whether PictureFilePath
        /// points at an existing file.
        /// </summary>
        public Visibility AddButtonVisibility
        {
            get
            {
                return !this.PictureExists ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility RemovePictureVisibility
        {
            get
            {
                return !this.PictureExists ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The prompt text is shown while the field is null or empty.
        /// </summary>
        public Visibility CompanyNamePromptVisibility
        {
            get
            {
                return string.IsNullOrEmpty(this.CompanyName) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ContactInformationDetailsPromptVisibility
        {
            get
            {
                return string.IsNullOrEmpty(this.ContactInformationDetails) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True only when a path is set and the file exists at the moment of reading; the disk is
        /// checked on every read.
        /// </summary>
        private bool PictureExists
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.PictureFilePath) && File.Exists(this.PictureFilePath);
            }
        }

        /// <summary>
        /// Compares with the saved path. When the path is unchanged, no file work is done. When it
        /// was cleared, the old saved file is deleted. Otherwise the new picture is copied, which
        /// also rewrites PictureFilePath to the copy's path before it is stored below.
        /// </summary>
        protected override bool OnOk()
        {
            if (this.contactInformationSetting.Value.PictureFilePath != this.PictureFilePath)
            {
                if (string.IsNullOrEmpty(this.PictureFilePath))
                {
                    // Started without awaiting, so the delete may still be running when the dialog
                    // closes.
                    this.DeletePictureAsync().FailOnFaulted();
                }
                else
                {
                    this.SavePicture();
                }
            }

            // Built after SavePicture has run, so PictureFilePath holds the copy's path, or null
            // if the selected file had disappeared.
            var contactInformationSerializable = new ContactInformationSerializable
            {
                CompanyName = this.CompanyName,
                ContactInformationDetails = this.ContactInformationDetails,
                PictureFilePath = this.PictureFilePath
            };

            this.contactInformationSetting.Value = contactInformationSerializable;

            return base.OnOk();
        }

        /// <summary>
        /// The path is read before the first await. It is therefore the old saved path, even though
        /// OnOk replaces the setting right after starting this task.
        /// </summary>
        private async Task DeletePictureAsync()
        {
            var tempPath = this.contactInformationSetting.Value.PictureFilePath;
            try
            {
                // The file delete can be slow so we need a LongRunningTask to not
                // lengthen the app shutdown
                await LongRunningTask.Run(() =>
                {
                    // Only paths containing the application data path are deleted, so a picture
                    // stored elsewhere is left in place.
                    if (File.Exists(tempPath) && tempPath.Contains(this.applicationDataPath.Value))
                    {
                        File.Delete(tempPath);
                    }
                });
            }
            catch (IOException ioException)
            {
                // Failures are only logged; the setting has already been updated by then.
                Log.Debug("The specified file is in use or there is an open handle to it: {0}, exception: {1}", tempPath, ioException.Message);
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                Log.Debug("Caller does not have the required permission or file is read only: {0}, exception :{1}", tempPath, unauthorizedAccessException.Message);
            }
        }

        private void ShowPreview()
        {
            // The preview uses the values in the dialog, not the stored setting.
            var contactInformationViewModelData = new ContactInformationViewModelData(this.CompanyName, this.ContactInformationDetails, this.PictureFilePath);
            IContactInformationViewModel contactInformationViewModel = this.contactInformationViewModelProvider(contactInformationViewModelData);
            this.viewService.ShowDialog<ContactInformationDialog>(this, contactInformationViewModel);
        }

        private void Clear()
        {
            this.CompanyName = string.Empty;
            this.ContactInformationDetails = string.Empty;
            // Only the path is cleared here; the saved file is removed on OK, because the path
            // then differs from the stored one.
            this.PictureFilePath = null;
            this.ContactInformationImageSource = null;
            this.OnPropertiesChanged(() => this.CompanyNamePromptVisibility);
            this.OnPropertiesChanged(() => this.ContactInformationDetailsPromptVisibility);
        }

        /// <summary>
        /// Opens a single-select file dialog filtered to the system's image encoder formats. On
        /// confirm, the path is stored and the image is reloaded. SetImage reports a file that
        /// cannot be decoded and removes it again.
        /// </summary>
        private void SelectPicture()
        {
            Log.Info("ControlEvent - Add picture.");

            var fileDialogSettings = new OpenFileDialogSettings
            {
                DefaultExt = DefualtPictureExtension,
                Filter = GetImageFilter(),
                Title = LOC.AddEditContactInformationViewModel_SelectPictureDialogTitle,
                MultipleSelect = false,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
            };

            // When a picture is already set, its full file path is used as the initial location
            // instead of the Pictures folder.
            if (!string.IsNullOrWhiteSpace(this.PictureFilePath))
            {
                fileDialogSettings.InitialDirectory = this.PictureFilePath;
            }

            var result = this.viewService.ShowOpenFileDialog(this, fileDialogSettings);

            // Any result other than true, such as a cancel, leaves the current picture unchanged.
            if (result == true)
            {
                this.PictureFilePath = fileDialogSettings.FileName;
                this.SetImage();
            }
        }

        /// <summary>
        /// Clears only the path and the image; the file on disk is handled in OnOk.
        /// </summary>
        private void RemovePicture()
        {
            Log.Info("ControlEvent - Remove picture.");
            this.PictureFilePath = null;
            this.SetImage();
        }

        /// <summary>
        /// Copies the selected picture to a fixed name in the application data folder.
        /// PictureFilePath is pointed at the copy at once, while the delete and copy run in a
        /// background task that is not awaited.
        /// </summary>
        private void SavePicture()
        {
            Log.Info("Saving picture.");
            // For example, source D:\photos\logo.png with application data path C:\data gives
            // C:\data\ContactInfoPicture.png.
            var destinationFilePath = this.GetContactInfoPictureFileName(this.PictureFilePath);
            // Captured before PictureFilePath changes, so the background task knows which old file
            // to remove.
            var settingsPictureFilePath = this.contactInformationSetting.Value.PictureFilePath;

            if (File.Exists(this.PictureFilePath))
            {
                // Copy the file to our own file name so we can control its location on the PC
                var sourcePicturePath = this.PictureFilePath;
                // Set before the copy starts, so OnOk stores the destination path even if the copy
                // later fails.
                this.PictureFilePath = destinationFilePath;

                // The file copying can be slow so we need a LongRunningTask to not
                // lengthen the app shutdown
                LongRunningTask.Run(() =>
                   {
                       // An old copy with a different extension has a different name and is
                       // deleted. One with the same name is replaced by the overwriting copy
                       // below.
                       if (settingsPictureFilePath != destinationFilePath && File.Exists(settingsPictureFilePath))
                       {
                           // delete the old file to save space on the PC
                           File.Delete(settingsPictureFilePath);
                       }

                       // Copy the new file and replace the existing file 
                       File.Copy(sourcePicturePath, destinationFilePath, true);
                   })
                   .Catch()
                   .Exception<IOException>(ioException =>
                             Log.Debug("The file is in use, there is an open handle to it or there was an I/O error: {0}", ioException))
                   .Catch()
                   .Exception<UnauthorizedAccessException>(unauthorizedAccessException =>
                             Log.Debug("The caller does not have the required permission or the file is read only: {0}", unauthorizedAccessException))
                   .FailOnFaulted();
            }
            else
            {
                // Image disappeared !
                this.PictureFilePath = null;
            }
        }

        /// <summary>
        /// Reloads the image from PictureFilePath. Unreadable or undecodable files are caught,
        /// reported in a message box and dropped through RemovePicture. That calls SetImage again
        /// with a null path, so the second call simply clears the image.
        /// </summary>
        private void SetImage()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.PictureFilePath) && File.Exists(this.PictureFilePath))
                {
                    this.ContactInformationImageSource = this.CreateBitmap();
                }
                else
                {
                    this.ContactInformationImageSource = null;
                }

                this.OnPropertiesChanged(() => this.ContactInformationImageSource);
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                this.ErrorHandling(unauthorizedAccessException);
            }
            catch (FileFormatException fileFormatException)
            {
                this.ErrorHandling(fileFormatException);
            }
            catch (NotSupportedException notSupportedException)
            {
                this.ErrorHandling(notSupportedException);
            }
        }

        /// <summary>
        /// Reads the whole file into memory and decodes it with OnLoad caching. The file handle is
        /// closed before this returns, so SavePicture or DeletePictureAsync can later overwrite or
        /// delete the file.
        /// </summary>
        private BitmapImage CreateBitmap()
        {
            MemoryStream ms = null;

            try
            {
                ms = new MemoryStream();
                using (Stream stream = File.OpenRead(this.PictureFilePath))
                {
                    stream.CopyTo(ms);
                    // Rewinds so the decoder reads the copied data from its start.
                    ms.Position = 0;
                }

                BitmapImage bmImage = new BitmapImage();
                bmImage.BeginInit();
                bmImage.StreamSource = ms;
                bmImage.CacheOption = BitmapCacheOption.OnLoad;
                bmImage.EndInit();
                // Freezing makes the bitmap read-only and usable across threads.
                bmImage.Freeze();
                // Clearing the local hands the stream to the bitmap, so the finally block closes
                // it only when decoding threw.
                ms = null;
                return bmImage;
            }
            finally
            {
                ms?.Close();
            }
        }

        /// <summary>
        /// Logs the error, warns the user, then drops the picture by clearing the path and image.
        /// </summary>
        private void ErrorHandling(Exception e)
        {
            Log.Error("The file was not a valid image: {0}", e);
            this.viewService.ShowMessageBox(this, LOC.ContactInformation_InvalidImage, LOC.ContactInformation_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            this.RemovePicture();
        }

        private string GetContactInfoPictureFileName(string fileName)
        {
            // Only the extension of fileName is kept; a name without an extension gives just
            // ContactInfoPicture.
            return Path.Combine(this.applicationDataPath.Value, DefaultContactInfoFileName + Path.GetExtension(fileName));
        }

        /// <summary>
        /// Builds the open file dialog filter from the installed image encoders: an all-pictures
        /// entry listing every encoder's extensions, followed by one entry per encoder.
        /// </summary>
        private static string GetImageFilter()
        {
            var systemImageEncoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            var sbFilter = new System.Text.StringBuilder();
            var sbFileExtensions = new System.Text.StringBuilder();
            var separator = string.Empty;

            foreach (var codecInfo in systemImageEncoders)
            {
                // Drops the first 8 characters of the codec name, then replaces the word Codec
                // with the localized files text.
                var name = codecInfo.CodecName.Substring(8).Replace(Codec, LOC.AddEditContactInformationViewModel_Files).Trim();
                // Each entry starts with '|'. With two encoders whose extensions are X and Y, the
                // final filter reads All|X;Y|NameX (X)|X|NameY (Y)|Y.
                _ = sbFilter.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1} ({2})|{2}", ImageFormatSeparator, name, codecInfo.FilenameExtension));
                _ = sbFileExtensions.Append(separator);
                _ = sbFileExtensions.Append(codecInfo.FilenameExtension);
                // The first extension gets no leading separator; every later one is preceded by
                // ';'.
                separator = PictureFileExtensionSeparator;
            }

            var allPictureExtension = string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}{1}{2}",
                            LOC.AddEditContactInformationViewModel_AllPictureFiles,
                            ImageFormatSeparator,
                            sbFileExtensions);

            // Put first so the combined entry is the default filter; the per-encoder part already
            // begins with '|', which joins the two.
            _ = sbFilter.Insert(0, allPictureExtension);
            return sbFilter.ToString();
        }
    }
}
