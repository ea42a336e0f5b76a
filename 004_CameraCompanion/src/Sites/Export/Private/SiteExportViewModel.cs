/*
 * View model behind the site export control. ExportCommand is enabled only while at least one
 * camera is known. Running it refuses sites with tunneled devices, offers a save dialog prefilled
 * from the site name and last folder, exports, and then reveals the file in Explorer. I/O failures
 * are shown in a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using Common.OS;

namespace CameraCompanion.Sites.Export.Private
{
    internal class SiteExportViewModel : ViewModelBase
    {
        /// <summary>
        /// The site name fills the placeholder.
        /// </summary>
        private const string FilenameTemplate = "{0}.accs";
        private readonly IViewService viewService;
        private readonly ISiteService siteService;
        private readonly ICameraService cameraService;
        private readonly ISiteExportService siteExportService;
        private readonly static string DefaultSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Static, so it is shared by every instance for the life of the process and the next
        /// dialog opens in the folder last used. Until then, the user's Personal folder is used.
        /// </summary>
        private static string lastSaveDirectory;
        private readonly IExplorer explorer;
        private readonly IDeviceLoginConnectionService deviceLoginConnectionService;

        public SiteExportViewModel(IViewService viewService, ISiteService siteService, ICameraService cameraService, ISiteExportService siteExportService, 
            IExplorer explorer, IDeviceLoginConnectionService deviceLoginConnectionService)
        {
            this.viewService = viewService;
            this.siteService = siteService;
            this.cameraService = cameraService;
            this.siteExportService = siteExportService;
            this.explorer = explorer;
            this.deviceLoginConnectionService = deviceLoginConnectionService;
            ExportCommand = new RelayCommandAsync(ExportSiteAsync, CanExportSite);
        }

        public string ExportSiteInfoMessage
        {
            get
            {
                // Uses the same check as the command's can-execute, so the message always matches
                // whether export is enabled.
                if (!CanExportSite())
                {
                    return Resources.SiteExport_CanNotExportInfo;
                }
                return Resources.SiteExport_CanExportInfo;
            }
        }      

        public System.Windows.Input.ICommand ExportCommand { get; }


        private bool CanExportSite()
        {
            return cameraService.Cameras.Any();
        }

        private async Task ExportSiteAsync()
        {
            Log.Info("ControlEvent - export site");
            // Export stops before any dialog if any device connection has a tunnel.
            if (SiteHasTunneledDevices())
            {
                Log.Info("Site has tunneled camera, unable to export site.");
                viewService.ShowMessageBox(this, Resources.SiteExportViewModel_TunnelCamerasNotSupported_MessageText,
                Resources.SiteExportViewModel_TunnelCamerasNotSupported_Caption, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var saveFileDialogSettings = GetSaveFileDialogSettings();
            var result = viewService.ShowSaveFileDialog(this, saveFileDialogSettings);
            // A false or null result means nothing is exported and the remembered folder is
            // unchanged.
            if (result == true)
            {
                try
                {
                    // Uses FileName as it stands after the dialog, then reveals that file.
                    await siteExportService.ExportSiteToFileAsync(saveFileDialogSettings.FileName);
                    await explorer.OpenAndSelectAsync(saveFileDialogSettings.FileName);
                }
                catch (IOException e)
                {
                    // Only IOException is handled here; any other exception from export or
                    // Explorer propagates to the command.
                    Log.Warn($"Error in ExportSiteAsync: Could not save file: {e}");
                    ShowErrorMessage(e.Message);
                }
                // Runs after the try/catch, so the folder is remembered even when saving failed.
                lastSaveDirectory = Path.GetDirectoryName(saveFileDialogSettings.FileName);
            }
        }

        private bool SiteHasTunneledDevices()
        {
            return deviceLoginConnectionService.GetDevices().Any(d => d.Tunnel != null);
        }

        private void ShowErrorMessage(string message)
        {
            viewService.ShowMessageBox(this, Resources.SaveFile_IOError.FormatUI(message),
                Resources.SaveFile_FileError, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private SaveFileDialogSettings GetSaveFileDialogSettings()
        {
            var saveFileDialogSettings = new SaveFileDialogSettings
            {
                InitialDirectory = lastSaveDirectory ?? DefaultSaveDirectory,
                FileName = RemoveInvalidCharacters(FilenameTemplate.FormatUI(siteService.CurrentSite.Name)),
                Filter = Resources.Export_SaveFileFilter
            };

            return saveFileDialogSettings;
        }

        private static string RemoveInvalidCharacters(string fileName)
        {
            // Every character invalid in a file name or path, plus '=', is removed from the whole
            // name. Example: site name A/B=C gives A/B=C.accs and then ABC.accs.
            var invalidCharacters = Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars()).ToList();
            const char removeCharacter = '=';
            invalidCharacters.Add(removeCharacter);
            foreach (var c in invalidCharacters)
            {
                fileName = fileName.Replace(c.ToString(), string.Empty);
            }
            // If nothing of the site name survives, only the bare extension is left, so the
            // default site name is prefixed; a site named == ends up as that default name plus
            // .accs.
            if (fileName.Equals(FilenameTemplate.FormatUI(string.Empty)))
            {
                return Resources.Default_CameraCompanion_Site_Name + fileName;
            }
            return fileName;
        }
        
    }
}
