namespace CameraCompanion.Properties {
    // Strings of Sites, SetupWizard and RemoteAccess that the generated class lacks (entries in Resources.resx).
    public partial class Resources {
        public static string NorraRia_Collaborator_Invited {
            get {
                return ResourceManager.GetString("NorraRia_Collaborator_Invited", resourceCulture);
            }
        }

        public static string NorraRia_EmptyPasswordMessage {
            get {
                return ResourceManager.GetString("NorraRia_EmptyPasswordMessage", resourceCulture);
            }
        }

        public static string NorraRia_FailedToGrantAccessToUser {
            get {
                return ResourceManager.GetString("NorraRia_FailedToGrantAccessToUser", resourceCulture);
            }
        }

        public static string NorraRia_FailedToRevokeAccessFromUser {
            get {
                return ResourceManager.GetString("NorraRia_FailedToRevokeAccessFromUser", resourceCulture);
            }
        }

        public static string NorraRia_FailedToContactServerMessage {
            get {
                return ResourceManager.GetString("NorraRia_FailedToContactServerMessage", resourceCulture);
            }
        }

        public static string NorraRia_FailureCaption {
            get {
                return ResourceManager.GetString("NorraRia_FailureCaption", resourceCulture);
            }
        }

        public static string NorraRia_UserAlreadyHasAccess {
            get {
                return ResourceManager.GetString("NorraRia_UserAlreadyHasAccess", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewModel_WaitingOnCamera {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewModel_WaitingOnCamera", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_CheckingConnectivity {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_CheckingConnectivity", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_CheckingStatus {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_CheckingStatus", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_Error {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_Error", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_LocalAccessRequired {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_LocalAccessRequired", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_NoConnectivity {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_NoConnectivity", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_NoInternetConnection {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_NoInternetConnection", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_NotSupported {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_NotSupported", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_OK {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_OK", resourceCulture);
            }
        }

        public static string RemoteAccessCameraViewmodel_Working {
            get {
                return ResourceManager.GetString("RemoteAccessCameraViewmodel_Working", resourceCulture);
            }
        }

        public static string RemoteAccess_CameraWaitingForDeactivation {
            get {
                return ResourceManager.GetString("RemoteAccess_CameraWaitingForDeactivation", resourceCulture);
            }
        }

        public static string RemoteAccessWarning_DisableTitle {
            get {
                return ResourceManager.GetString("RemoteAccessWarning_DisableTitle", resourceCulture);
            }
        }

        public static string RemoteAccessWarning_DisableText {
            get {
                return ResourceManager.GetString("RemoteAccessWarning_DisableText", resourceCulture);
            }
        }

        public static string RemoteAccessWarning_DisableRemoteText {
            get {
                return ResourceManager.GetString("RemoteAccessWarning_DisableRemoteText", resourceCulture);
            }
        }
    }
}
