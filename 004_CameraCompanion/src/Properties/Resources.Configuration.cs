namespace CameraCompanion.Properties {
    // Strings of Configuration that the generated class lacks (entries in Resources.resx).
    public partial class Resources {
        public static string RemoteAccessControl_Title {
            get {
                return ResourceManager.GetString("RemoteAccessControl_Title", resourceCulture);
            }
        }

        public static string RemoteAccessControl_ToolTip {
            get {
                return ResourceManager.GetString("RemoteAccessControl_ToolTip", resourceCulture);
            }
        }

        public static string CustomizeControl_Contact_Header {
            get {
                return ResourceManager.GetString("CustomizeControl_Contact_Header", resourceCulture);
            }
        }

        public static string CustomizeControl_Contact_Description {
            get {
                return ResourceManager.GetString("CustomizeControl_Contact_Description", resourceCulture);
            }
        }

        public static string CustomizeControl_SaveSnapshotsHeader {
            get {
                return ResourceManager.GetString("CustomizeControl_SaveSnapshotsHeader", resourceCulture);
            }
        }

        public static string CustomizeControl_SaveSnapshots {
            get {
                return ResourceManager.GetString("CustomizeControl_SaveSnapshots", resourceCulture);
            }
        }

        public static string CustomizeControl_SaveVideoRecordingsHeader {
            get {
                return ResourceManager.GetString("CustomizeControl_SaveVideoRecordingsHeader", resourceCulture);
            }
        }

        public static string CustomizeControl_SaveVideoRecordings {
            get {
                return ResourceManager.GetString("CustomizeControl_SaveVideoRecordings", resourceCulture);
            }
        }

        public static string CustomizeControl_SnapshotFolderHeader {
            get {
                return ResourceManager.GetString("CustomizeControl_SnapshotFolderHeader", resourceCulture);
            }
        }

        public static string CustomizeControlViewModel_ViewContactInformationText {
            get {
                return ResourceManager.GetString("CustomizeControlViewModel_ViewContactInformationText", resourceCulture);
            }
        }

        public static string CameraSettingsControlViewModel_Title {
            get {
                return ResourceManager.GetString("CameraSettingsControlViewModel_Title", resourceCulture);
            }
        }

        public static string CameraSettingsControlViewModel_ToolTip {
            get {
                return ResourceManager.GetString("CameraSettingsControlViewModel_ToolTip", resourceCulture);
            }
        }
    }
}
