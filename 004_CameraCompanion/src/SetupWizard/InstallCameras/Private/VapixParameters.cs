namespace CameraCompanion.SetupWizard.InstallCameras.Private {
    /// <summary>
    /// VAPIX parameter names and values written to or read from cameras; the strings must match the
    /// device exactly.
    /// </summary>
    internal static class VapixParameters {
        internal const string RootPasswordSet = "System.RootPwdSet";
        /// <summary>
        /// Static servers are the ones configured by hand, while the resolver entries below report
        /// the servers actually in use.
        /// </summary>
        internal const string StaticDnsServer1 = "Network.DNSServer1";
        internal const string StaticDnsServer2 = "Network.DNSServer2";
        internal const string ActualNameServer1 = "Network.Resolver.NameServer1";
        internal const string ActualNameServer2 = "Network.Resolver.NameServer2";
        /// <summary>
        /// Takes the yes or no values defined below.
        /// </summary>
        internal const string ObtainFromDhcp = "Network.Resolver.ObtainFromDHCP";
        internal const string YesParameter = "yes";
        internal const string NoParameter = "no";
        /// <summary>
        /// Time sync source values.
        /// </summary>
        internal const string SyncSourceNtp = "NTP";
        internal const string SyncSourceNone = "None";
        /// <summary>
        /// Set to yes during install: the first of these tells the device's web interface that its
        /// initial setup is done, the second makes the device skip its own setup wizard.
        /// </summary>
        internal const string WebGuiInitialSetupDone = "WebGui.InitialSetupDone";
        internal const string SkipSetupWizard = "System.SkipSetupWizard";

    }
}
