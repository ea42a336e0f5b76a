/*
 * View model for the customize configuration page. It reads and writes application settings
 * directly: the snapshot toggles, the record toggle and the open-folder option are backed by
 * setting objects. The snapshot folder goes through a folder browser view model, and an observer
 * writes each new path back to the setting. Three commands open dialogs or import contact
 * information. Afterwards the page re-raises the two contact-derived properties, because those
 * properties are computed from the stored setting on every read. The full-screen sequence settings
 * view model is passed through unchanged for the page to bind to.
 */
using Axis.Core.Logging;
using Axis.UI.Controls.Browse;
using Axis.UI.Mvvm;
using CameraCompanion.Configuration.ContactInformation;
using CameraCompanion.Media.Snapshot;
using CameraCompanion.Settings;
using Common.Help;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Linq.Expressions;
using Common.Settings;
using PropertyObserver = Axis.UI.Mvvm.PropertyObserver<Axis.UI.Controls.Browse.IFolderBrowserControlViewModel>;
using Common.Telemetry;

namespace CameraCompanion.Configuration.Private.Customize
{
    internal class CustomizeControlViewModel : ViewModelBase, ICustomizeControlViewModel, IConfigurationItem, ITrackedItem
    {
        private const string TrackingName = "Customize";
        /// <summary>
        /// Kept for the view model's lifetime; it routes Path changes on SnapshotDirectoryViewModel
        /// to SnapshotDirectoryChanged.
        /// </summary>
        private readonly PropertyObserver snapshotPathPropertyObserver;
        private readonly ISnapshotDirectorySetting snapshotDirectorySetting;
        private readonly IViewService viewService;
        private readonly IContactInformationSetting contactInformationSetting;
        private readonly IOpenSnapshotFolderSetting openSnapshotFolderSetting;
        private readonly ISnapshotEnabledSetting snapshotEnabledSetting;
        private readonly ISaveRecordingsEnabledSetting saveRecordingsEnabled;
        /// <summary>
        /// Called each time the add/edit dialog opens, so every dialog gets a fresh view model.
        /// </summary>
        private readonly Func<IAddEditContactInformationViewModel> addEditContactInformationViewModelProvider;
        /// <summary>
        /// Builds the read-only contact view model from a data object copied from the setting at
        /// the moment the dialog is shown.
        /// </summary>
        private readonly Func<ContactInformationViewModelData, IContactInformationViewModel> contactViewModelProvider;
        private readonly IContactInformationService contactInformationService;

        public CustomizeControlViewModel(
            ISnapshotDirectorySetting snapshotDirectorySetting, 
            Func<IFolderBrowserControlViewModel> folderBrowserControlViewModelProvider, 
            IViewService viewService,
            Func<IAddEditContactInformationViewModel>  addEditContactInformationViewModelProvider,
            Func<ContactInformationViewModelData, IContactInformationViewModel> contactViewModelProvider,
            IContactInformationSetting contactInformationSetting,
            IOpenSnapshotFolderSetting openSnapshotFolderSetting,
            ISnapshotEnabledSetting snapshotEnabledSetting,
            ISaveRecordingsEnabledSetting saveRecordingsEnabled,
            LiveView.FullScreen.Sequence.Private.SequenceSettingsControlViewModel sequenceSettingsControlViewModel,
            IContactInformationService contactInformationService)
        {
            this.SequenceSettingsControlViewModel = sequenceSettingsControlViewModel;
            this.snapshotDirectorySetting = snapshotDirectorySetting;
            this.viewService = viewService;
            this.addEditContactInformationViewModelProvider = addEditContactInformationViewModelProvider;
            this.contactViewModelProvider = contactViewModelProvider;
            this.contactInformationSetting = contactInformationSetting;
            this.openSnapshotFolderSetting = openSnapshotFolderSetting;
            this.snapshotEnabledSetting = snapshotEnabledSetting;
            this.saveRecordingsEnabled = saveRecordingsEnabled;
            this.contactInformationService = contactInformationService;
            this.SnapshotDirectoryViewModel = folderBrowserControlViewModelProvider();
            // The stored path is copied in before the observer is created on the next lines, so
            // this initial assignment never reaches SnapshotDirectoryChanged and is not written
            // back to the setting.
            this.SnapshotDirectoryViewModel.Path = this.snapshotDirectorySetting.Value;
            this.SnapshotDirectoryViewModel.BrowserDescription = Properties.Resources.CustomizeControlViewModel_SnapshotFolderDescription;
            this.snapshotPathPropertyObserver = new PropertyObserver(this.SnapshotDirectoryViewModel);
            // From here on, every change to the browser's Path is logged and saved to the snapshot
            // directory setting.
            this.snapshotPathPropertyObserver.RegisterHandler(source => source.Path, this.SnapshotDirectoryChanged);
            this.ShowAddEditContactInformationCommand = new RelayCommand(this.ShowAddEditContactInformation);
            this.ShowContactInformationCommand = new RelayCommand(this.ShowContactInformation);
            // Asynchronous command; the contact properties are refreshed only after the import
            // task finishes.
            this.ImportContactInformationCommand = new RelayCommandAsync(this.ImportContactInformationAsync);
        }

        #region ICustomizeControlViewModel Members

        public bool IsSnapshotFunctionEnabled
        {
            get { return this.snapshotEnabledSetting.Value; }
            set
            {
                // Writing only on a real change avoids redundant setting writes and notifications
                // when the binding pushes back the same value.
                if (this.snapshotEnabledSetting.Value != value)
                {
                    this.snapshotEnabledSetting.Value = value;
                    // A change is followed by a notification for all properties, not just this
                    // one, so anything bound to this view model re-reads its value.
                    this.NotifyAllPropertiesChanged();
                }
            }
        }

        public bool IsSaveRecordingsEnabled
        {
            get { return this.saveRecordingsEnabled.Value; }
            set
            {
                if (this.saveRecordingsEnabled.Value != value)
                {
                    this.saveRecordingsEnabled.Value = value;
                    this.NotifyAllPropertiesChanged();
                }
            }
        }

        #endregion

        #region IConfigurationItem Members

        public string Title
        {
            get { return Properties.Resources.CustomizeControl_Title; }
        }

        public string ToolTip
        {
            get { return Properties.Resources.CustomizeControl_ToolTip; }
        }

        public IFolderBrowserControlViewModel SnapshotDirectoryViewModel { get; }

        /// <summary>
        /// How long the full-screen sequence shows each camera.
        /// </summary>
        public LiveView.FullScreen.Sequence.Private.SequenceSettingsControlViewModel SequenceSettingsControlViewModel { get; }

        public bool IsOpeningSnapshotFolder
        {
            get { return this.openSnapshotFolderSetting.Value; }
            set
            {
                // Unlike the two toggles above, a change here is saved but raises no property
                // notification.
                if (this.openSnapshotFolderSetting.Value != value)
                {
                    this.openSnapshotFolderSetting.Value = value;
                }
            }
        }

        public string AddChangeContactInformationText
        {
            get
            {
                // Computed from the setting on every read. For example, with no stored contact
                // information this gives the Add text, and after something is saved it gives the
                // Edit text. Bindings see the new text only after a property notification is
                // raised.
                return !(this.contactInformationSetting.Value.HasContactInformation) ?
                    Properties.Resources.CustomizeControlViewModel_AddChangeContactInformationText_Add :
                    Properties.Resources.CustomizeControlViewModel_AddChangeContactInformationText_Edit;
            }
        }

        public Visibility ViewContactInformationVisibility
        {
            get
            {
                // Collapsed, not Hidden, so the view link takes no layout space until contact
                // information exists.
                return !(this.contactInformationSetting.Value.HasContactInformation) ? Visibility.Collapsed : Visibility.Visible;
            }                
        }

        public HelpId HelpId
        {
            get { return HelpId.CustomizeInformation; }
        }

        public ICommand ShowAddEditContactInformationCommand { get; }

        #endregion

        /// <summary>
        /// Fixed name under which this page is reported through ITrackedItem.
        /// </summary>
        public string TrackName => TrackingName;

        public ICommand ShowContactInformationCommand { get; }

        /// <summary>
        /// Takes the contact information prepared in the user's documents, where there is one.
        /// </summary>
        public ICommand ImportContactInformationCommand { get; }

        /// <summary>
        /// Called by the property observer; every path change is saved immediately, with no check
        /// on whether the folder exists.
        /// </summary>
        private void SnapshotDirectoryChanged(IFolderBrowserControlViewModel browserControlViewModel)
        {
            Log.Info("ControlEvent - Snapshot directory changed to {0}", browserControlViewModel.Path);
            this.snapshotDirectorySetting.Value = browserControlViewModel.Path;
        }
        
        private void ShowAddEditContactInformation()
        {
            var viewModel = this.addEditContactInformationViewModelProvider();
            // The two notifications below run unconditionally once this call returns, whether or
            // not the dialog changed anything.
            this.viewService.ShowDialog<AddEditContactInformationDialog>(viewModel);
            this.OnPropertiesChanged(() => this.AddChangeContactInformationText);
            this.OnPropertiesChanged(() => this.ViewContactInformationVisibility);
        }

        private async Task ImportContactInformationAsync()
        {
            Log.Info("ControlEvent - Import contact information");
            // If the import throws, the notifications below are skipped and the exception surfaces
            // through the async command.
            await this.contactInformationService.ImportContactInformationAsync();
            this.OnPropertiesChanged(() => this.AddChangeContactInformationText);
            this.OnPropertiesChanged(() => this.ViewContactInformationVisibility);
        }

        private void ShowContactInformation()
        {
            // Copies the current company name, details and picture path into a new data object, so
            // the dialog shows the values stored at the time it opens.
            var contactInformationViewModelData = new ContactInformationViewModelData(this.contactInformationSetting.Value.CompanyName,
                this.contactInformationSetting.Value.ContactInformationDetails, this.contactInformationSetting.Value.PictureFilePath);

            var viewmodel = this.contactViewModelProvider(contactInformationViewModelData);

            this.viewService.ShowDialog<ContactInformationDialog>(viewmodel);
        }
    }
}
